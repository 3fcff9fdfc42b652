/*
 * Keeps one background music source alive across scene loads and picks its clip whenever the
 * active scene changes, matching on the scene name. Most branches skip the restart when the wanted
 * clip is already set, so moving between scenes that share a clip keeps the music going. The saved
 * MusicOn setting only zeroes the volume, so clips still change and play.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BGMusicController : SingletonBehaviour<BGMusicController> {

    [SerializeField] AudioSource source;
    [SerializeField] AudioClip mainMenuClip;
    [SerializeField] AudioClip trainingClip;
    [SerializeField] AudioClip singlePlayerClip;
    [SerializeField] AudioClip singlePlayerAfterLevel10Clip;
    [SerializeField] AudioClip mapClip;
    [SerializeField] AudioClip campaignClip;
    [SerializeField] AudioClip dragonClip;

    void Start () {
        // Without this the object would be destroyed on the next scene load and the scene-change
        // handler would stop firing.
        DontDestroyOnLoad(gameObject);
        if (EncryptedPlayerPrefs.GetInt("MusicOn", 1) == 0)
        {
            VolumeOff();
        }

        SceneManager.activeSceneChanged += SceneChanged;
    }

    void SceneChanged(Scene previousScene, Scene newScene)
    {
        if (newScene.name == "MainMenu" && source.clip != mainMenuClip)
        {
            source.Stop();
            source.clip = mainMenuClip;
            source.Play();
        }
        else if (newScene.name == "Training" && source.clip != trainingClip)
        {
            source.Stop();
            source.clip = trainingClip;
            source.Play();
        }
        else if (newScene.name == "CampaignMap" && source.clip != mapClip)
        {
            source.Stop();
            source.clip = mapClip;
            source.Play();
        }
        else if (newScene.name == "SingleMain")
        {
            // Campaign mode restarts the track even when the same clip is already set, and uses
            // the dragon clip only when the current campaign level equals the dragon level.
            if (InventoryController.instance.CampaignMode)
            {
                source.Stop();
                if (InventoryController.instance.CampaignLevel == InventoryController.instance.DragonLevel)
                    source.clip = dragonClip;
                else
                    source.clip = campaignClip;
                source.Play();
            }
            else if (source.clip != singlePlayerClip)
            {
                source.Stop();
                source.clip = singlePlayerClip;
                source.Play();
            }
        }
        else if (newScene.name == "MultiMain")
        {
            source.Stop();
            // Each test draws a fresh random value, so the four clips come up about 25%, 37.5%,
            // 28% and 9% of the time.
            if (Random.value < 0.25f)
                source.clip = singlePlayerClip;
            else if (Random.value < 0.5f)
                source.clip = trainingClip;
            else if (Random.value < 0.75f)
                source.clip = mainMenuClip;
            else
                source.clip = singlePlayerAfterLevel10Clip;
            source.Play();
        }
    }

    public void SinglePlayerAfterLevel10Music()
    {
        if (source.clip != singlePlayerAfterLevel10Clip)
        {
            source.clip = singlePlayerAfterLevel10Clip;
            source.Play();
        }
    }

    public void VolumeOff()
    {
        // Muting leaves the clip playing, so a later VolumeOn resumes at the current position at
        // volume 0.8.
        if (source)
            source.volume = 0.0f;
    }

    public void VolumeOn()
    {
        if (source)
            source.volume = 0.8f;
    }

    public void SetVolume(float v)
    {
        if (source)
            source.volume = v;
    }
}
