/*
 * Runs the training scene's menus: it toggles the equipment panels, applies a chosen character,
 * bow, helmet, armor, arrow or shield by swapping sprites, and passes each choice to
 * TrainingManager. It holds the bow and arrow sprite tables that TrainingManager reads by its
 * ActiveArrowSpriteIndex, and the normal and pressed shield icons. Escape closes the tutorial or
 * loads the Shop scene. Until the tutorial has been opened once, recorded under "TutorialShown" in
 * EncryptedPlayerPrefs, its button shakes every 5 s.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fabric.Answers;

public class UITraining : SingletonBehaviour<UITraining>
{
    /// <summary>
    /// buttonImages, normalSprites, pressedSprites and containers are parallel arrays sharing one
    /// index per panel.
    /// </summary>
    [SerializeField]
    private Image[] buttonImages;
    [SerializeField]
    private Sprite[] normalSprites;
    [SerializeField]
    private Sprite[] pressedSprites;

    [SerializeField]
    private GameObject[] containers;

    /// <summary>
    /// Indexed by bow index minus 1, the same as the four bow tables below; each table is one draw
    /// stage.
    /// </summary>
    [SerializeField]
    private Sprite[] arrowSprites;

    [SerializeField]
    private Sprite[] bow1Sprites;
    [SerializeField]
    private Sprite[] bow2Sprites;
    [SerializeField]
    private Sprite[] bow3Sprites;
    [SerializeField]
    private Sprite[] bow4Sprites;

    [SerializeField]
    private SpriteRenderer sadakSR;
    /// <summary>
    /// Indexed by the bow index itself, not minus 1 like the bow tables.
    /// </summary>
    [SerializeField]
    private Sprite[] sadakSprites;
    [SerializeField]
    private SpriteRenderer helmetSR;
    [SerializeField]
    private Sprite[] helmetSprites;
    [SerializeField]
    private SpriteRenderer armorSR;
    [SerializeField]
    private Sprite[] armorSprites;
    [SerializeField]
    private SpriteRenderer shieldSR;
    [SerializeField]
    private Sprite[] shieldSprites;
    /// <summary>
    /// Icon sprite pairs indexed by ShieldType value.
    /// </summary>
    [SerializeField]
    private Sprite[] shieldImageNormalSprites;
    [SerializeField]
    private Sprite[] shieldImagePressedSprites;
    /// <summary>
    /// The first shield icon, spent last.
    /// </summary>
    [SerializeField]
    private Image shieldImage;  //  solda
    [SerializeField]
    private Image shieldImage2;  //  sagda

    [SerializeField]
    private GameObject tutorialButton;
    [SerializeField]
    private GameObject tutorialScreen;


    /// <summary>
    /// Icons of the chosen shield, starting from element 0 until ButtonShields picks one.
    /// </summary>
    private Sprite shieldImageNormalSprite;
    private Sprite shieldImagePressedSprite;



    public Sprite[] Bow1Sprites { get { return bow1Sprites; } }
    public Sprite[] Bow2Sprites { get { return bow2Sprites; } }
    public Sprite[] Bow3Sprites { get { return bow3Sprites; } }
    public Sprite[] Bow4Sprites { get { return bow4Sprites; } }
    public Sprite[] ArrowSprites { get { return arrowSprites; } }
    public Image ShieldImage { get { return shieldImage; } }
    public Image ShieldImage2 { get { return shieldImage2; } }


    private void Start()
    {
        shieldImageNormalSprite = shieldImageNormalSprites[0];
        shieldImagePressedSprite = shieldImagePressedSprites[0];

        // Starts shaking after 2 s and repeats every 5 s until ButtonTutorial cancels it.
        if (EncryptedPlayerPrefs.GetInt("TutorialShown", 0) == 0)
            InvokeRepeating("TutorialButtonAnim", 2, 5);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (tutorialScreen.activeSelf)
                ButtonTutorialBack();
            else
                ButtonShop();
        }
    }

    private void TutorialButtonAnim()
    {
        iTween.ShakeScale(tutorialButton, new Vector3(.05f, .05f, .0f), 1f);
    }

    public void ButtonShop()
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);

        SceneManager.LoadScene("Shop");
    }

    /// <summary>
    /// Tapping the open panel closes it; tapping another closes every panel and opens the chosen
    /// one with a pressed button.
    /// </summary>
    public void ButtonContainers(int activeIndex)
    {
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);

        if (containers[activeIndex].activeSelf)
        {
            containers[activeIndex].SetActive(false);
            buttonImages[activeIndex].sprite = normalSprites[activeIndex];
        }
        else
        {
            for (int i = 0; i < containers.Length; i++)
            {
                containers[i].SetActive(false);
                buttonImages[i].sprite = normalSprites[i];
            }

            containers[activeIndex].SetActive(true);
            buttonImages[activeIndex].sprite = pressedSprites[activeIndex];
        }
    }

    /// <summary>
    /// Index 0 only records the character. Indexes 1 and 2 equip fixed bow, helmet and armor sets
    /// and hide the second shield icon. Any other index takes 11, 13 and 9 and sets the shield
    /// charges. CurrentCharacter is written last, so the Templar checks read the previous
    /// character. For example, a Templar with 2 charges switching to 1 keeps 1 charge.
    /// </summary>
    public void ButtonCharacters(int index)
    {
        // index 0 standard

        if (index == 1)
        {
            SingletonBehaviour<UITraining>.instance.ButtonBows(9);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(11);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(7);

            ShieldImage2.gameObject.SetActive(false);
            if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar)
                SingletonBehaviour<TrainingManager>.instance.ShieldUse -= 1;   // sadece templardan standarda dönerse
        }
        else if (index == 2)
        {
            SingletonBehaviour<UITraining>.instance.ButtonBows(10);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(12);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(8);

            ShieldImage2.gameObject.SetActive(false);
            if (SingletonBehaviour<TrainingManager>.instance.CurrentCharacter == CharacterType.Templar)
                SingletonBehaviour<TrainingManager>.instance.ShieldUse -= 1;   // sadece templardan standarda dönerse
        }
        else if (index == 3)
        {
            SingletonBehaviour<UITraining>.instance.ButtonBows(11);
            SingletonBehaviour<UITraining>.instance.ButtonHelmets(13);
            SingletonBehaviour<UITraining>.instance.ButtonArmors(9);

            // With at least one charge left the character gets 2 and the second icon; with none, 1
            // and the first icon again.
            if (SingletonBehaviour<TrainingManager>.instance.ShieldUse >= 1)
            {
                ShieldImage2.gameObject.SetActive(true);
                SingletonBehaviour<TrainingManager>.instance.ShieldUse = 2;
            }
            else
            {
                ShieldImage.gameObject.SetActive(true);
                SingletonBehaviour<TrainingManager>.instance.ShieldUse = 1;
            }
        }

        SingletonBehaviour<TrainingManager>.instance.CurrentCharacter = (CharacterType)index;
    }

    /// <summary>
    /// Index must be at least 1, since sprite tables use index - 1; index 9 uses sprite 8.
    /// </summary>
    public void ButtonBows(int index)
    {
        // index 0 standart -  değiştirilemez

        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);

        SingletonBehaviour<TrainingManager>.instance.PlayerBow.GetComponent<SpriteRenderer>().sprite = bow1Sprites[index - 1];
        SingletonBehaviour<TrainingManager>.instance.PlayerBow.transform.Find("Arrow").GetComponent<SpriteRenderer>().sprite = arrowSprites[index - 1];
        // Stored so later bow rebuilds in TrainingManager keep this look.
        SingletonBehaviour<TrainingManager>.instance.ActiveArrowSpriteIndex = index - 1;
        SingletonBehaviour<TrainingManager>.instance.ChangeActiveArrowSprite();
        SingletonBehaviour<TrainingManager>.instance.CurrentBow = (BowType)index;
        sadakSR.sprite = sadakSprites[index];
    }

    public void ButtonHelmets(int index)
    {
        // index -1 standard değiştirilemez
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);
        // Index goes straight into the table; SetTryItem passes the helmet value minus 1.
        helmetSR.sprite = helmetSprites[index];
    }

    public void ButtonArmors(int index)
    {
        // index -1 standard değiştirilemez
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);
        // Same indexing as helmets.
        armorSR.sprite = armorSprites[index];
    }

    public void ButtonArrowPowers(int index)
    {
        // index 1 iron - dinamik değişmez
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);
        // ChangeArrowType rebuilds the arrow on the bow and its effects.
        SingletonBehaviour<TrainingManager>.instance.ChangeArrowType((ArrowType)index);
    }

    public void ButtonShields(int index)
    {
        // index 0 clean
        SingletonBehaviour<SoundController>.instance.PlayButtonClickSound(.0f);
        SingletonBehaviour<TrainingManager>.instance.CurrentShield = (ShieldType)index;
        shieldSR.sprite = shieldSprites[index];
        shieldImageNormalSprite = shieldImageNormalSprites[index];
        shieldImagePressedSprite = shieldImagePressedSprites[index];
        // Both icons show the new normal sprite at once instead of waiting for the next release.
        shieldImage.sprite = shieldImageNormalSprite;   // anlýk deðiþimi önlemek adýna
        shieldImage2.sprite = shieldImageNormalSprite;  // anlýk deðiþimi önlemek adýna
    }

    public void ShieldNormalImage()
    {
        shieldImage.sprite = shieldImageNormalSprite;
        shieldImage2.sprite = shieldImageNormalSprite;
    }

    /// <summary>
    /// Gets the count left after the decrement: 1 presses the second icon, 0 presses the first.
    /// </summary>
    public void ShieldPressedImage(int shieldUse)
    {
        if (shieldUse == 1)
            shieldImage2.sprite = shieldImagePressedSprite;
        else
            shieldImage.sprite = shieldImagePressedSprite;
    }



    /// <summary>
    /// Logs a Button_Touch event with Answers and pauses TrainingManager, whose Update then returns
    /// early.
    /// </summary>
    public void ButtonTutorial()
    {
        // answers
        Dictionary<string, object> dictionary = new Dictionary<string, object>();
        dictionary["Button_Name"] = "Tutorial_button";
        Answers.LogCustom("Button_Touch", dictionary);


        SingletonBehaviour<TrainingManager>.instance.IsGamePaused = true;
        tutorialScreen.SetActive(true);

        // Saved so later scene starts skip the button shake.
        EncryptedPlayerPrefs.SetInt("TutorialShown", 1);
        CancelInvoke("TutorialButtonAnim");
    }

    /// <summary>
    /// Also reached by Escape while the tutorial is open.
    /// </summary>
    public void ButtonTutorialBack()
    {
        tutorialScreen.SetActive(false);
        SingletonBehaviour<TrainingManager>.instance.IsGamePaused = false;
    }

}
