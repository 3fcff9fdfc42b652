/*
 * Runs the campaign side of a match. When campaign mode is on, Start shows a slider counting the
 * enemies left in the current level and records when play began. Callers report progress through
 * ChangeSliderValue and InstantiateActiveEnemies. The latter spawns each level's enemy pattern
 * through GameManager until the kill total reaches the level's count, and then the doubled-coins
 * offer appears. Either GiveX2CoinsAfterUnityAd or a direct LevelPassed call ends the level: it
 * unlocks the next level, stores a timestamp and interval for the finished one, and fills the
 * victory screen. OnDestroy restores the music that LevelPassed silenced.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CampaignManager : SingletonBehaviour<CampaignManager> {

    [SerializeField]
    private GameObject campVictoryX2CoinsScreen;
    [SerializeField]
    private Text campVictoryX2CoinsText;
    [SerializeField]
    private Slider campSlider;
    [SerializeField]
    private Text campSliderText;
    [SerializeField]
    private GameObject campVictoryScreen;
    [SerializeField]
    private Text totalKillsText;
    [SerializeField]
    private Text highScoreText;
    [SerializeField]
    private Text coinsEarnedText;
    [SerializeField]
    private Text timePlayedText;

    /// <summary>
    /// Enemies to defeat per level, with index 0 for level 1; for example, level 7 reads index 6
    /// and gets 100. There are 30 entries, so every lookup of CampaignLevel - 1 needs CampaignLevel
    /// from 1 to 30, or it throws IndexOutOfRangeException.
    /// </summary>
    int[] LevelEnemyCounts = { 40, 40, 40, 40, 40, 40, 100, 100, 70, 50, 100, 70, 40, 30, 30, 21, 80, 60, 60, 100, 30, 30, 40, 30, 48, 60, 100, 81, 150, 120 };

    /// <summary>
    /// Time.time when Start ran in campaign mode; LevelPassed subtracts it to get the play
    /// duration. Outside campaign mode it stays 0.
    /// </summary>
    private float playTimeStart;
    public float PlayTimeStart {
        get { return playTimeStart; }
    }

    private void Start() {
        // Outside campaign mode nothing here runs, so the slider keeps whatever state the scene
        // gives it.
        if (InventoryController.instance.CampaignMode) {
            playTimeStart = Time.time;
            campSlider.gameObject.SetActive(true);
            // The slider starts full at the level's total and counts down as enemies fall.
            campSlider.maxValue = LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1];
            campSlider.value = campSlider.maxValue;
            campSliderText.text = LocalizationManager.Instance.GetText("ENEMY_LEFT") + campSlider.value;
        }
    }

    /// <summary>
    /// Sets the slider to the level total minus scr, so scr is a running kill count, not a change;
    /// with 40 enemies and scr 15 it shows 25. Once the slider sits at its minimum, later calls
    /// change nothing.
    /// </summary>
    public void ChangeSliderValue(int scr) {
        if (campSlider.value > campSlider.minValue) {
            campSlider.value = LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1] - scr;
            campSliderText.text = LocalizationManager.Instance.GetText("ENEMY_LEFT") + campSlider.value;
        }
    }

    /// <summary>
    /// Called with the current kill total. When the total reaches the level's count, the offer
    /// screen opens instead of a spawn. Otherwise it spawns the level's pattern: fixed sets for
    /// most levels, a coin flip or weighted roll for some, and several rolled slots for the later
    /// ones.
    /// </summary>
    public void InstantiateActiveEnemies(int score) {
        if (score >= LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1]) {
            CampVictoryX2CoinsScreenShow();
            return;
        }

        switch (InventoryController.instance.CampaignLevel) {
            case 1:
            case 7:
                GameManager.instance.InstantiateCampaignEnemy("green");
                break;
            case 2:
            case 8:
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                break;
            case 3:
                GameManager.instance.InstantiateCampaignEnemy("green");
                GameManager.instance.InstantiateCampaignEnemy("green");
                break;
            case 4:
                GameManager.instance.InstantiateCampaignEnemy("green");
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                break;
            case 5:
            case 9:
                GameManager.instance.InstantiateCampaignEnemy("red");
                break;
            case 6:
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                break;
            case 10:
                // Level 10 alternates: even totals spawn three enemies, odd totals spawn two.
                if (score % 2 == 0) {
                    GameManager.instance.InstantiateCampaignEnemy("green");
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                    GameManager.instance.InstantiateCampaignEnemy("red");
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("green");
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                }
                break;
            case 11:
                if (UnityEngine.Random.value < 0.5f) {
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("red");
                }
                break;
            case 12:
                // About 28.6% of rolls give green, the rest yellow.
                if (UnityEngine.Random.value < 0.286f) {
                    GameManager.instance.InstantiateCampaignEnemy("green");
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                }
                break;
            case 13:
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                break;
            case 14:
            case 19:
                GameManager.instance.InstantiateCampaignEnemy("red");
                GameManager.instance.InstantiateCampaignEnemy("red");
                break;
            case 15:
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                GameManager.instance.InstantiateCampaignEnemy("yellow");
                break;
            case 16:
                GameManager.instance.InstantiateCampaignEnemy("red");
                GameManager.instance.InstantiateCampaignEnemy("red");
                GameManager.instance.InstantiateCampaignEnemy("red");
                break;
            case 17:
                // A third of the time two enemies spawn. The second is skipped when score is one
                // below the count, so no more than the remaining number spawn; for level 17 (80
                // enemies), score 79 spawns only one.
                if (UnityEngine.Random.value < 0.34f) {
                    GameManager.instance.InstantiateCampaignEnemy("green");
                    if (score < LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1] - 1) {
                        GameManager.instance.InstantiateCampaignEnemy("green");
                    }
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                }
                break;
            case 18:
                // Same rule as level 17, using yellow for the pair and red otherwise.
                if (UnityEngine.Random.value < 0.34f) {
                    GameManager.instance.InstantiateCampaignEnemy("yellow");
                    if (score < LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1] - 1) {
                        GameManager.instance.InstantiateCampaignEnemy("yellow");
                    }
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("red");
                }
                break;
            case 20:
                // Half the time there are three slots, otherwise two. Each slot spawns only while
                // score + i stays below the count, so with 100 enemies and score 99 only the first
                // slot spawns. Each slot rolls roughly equal thirds of green, yellow or red.
                if (UnityEngine.Random.value < 0.5f) {
                    for (int i = 0; i < 3; i++) {
                        if (score + i < LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1]) {
                            float rVal = UnityEngine.Random.value;
                            if (rVal < 0.34f) {
                                GameManager.instance.InstantiateCampaignEnemy("green");
                            }
                            else if (rVal < 0.67f) {
                                GameManager.instance.InstantiateCampaignEnemy("yellow");
                            }
                            else {
                                GameManager.instance.InstantiateCampaignEnemy("red");
                            }
                        }
                    }
                }
                else {
                    for (int i = 0; i < 2; i++) {
                        if (score + i < LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1]) {
                            float rVal = UnityEngine.Random.value;
                            if (rVal < 0.34f) {
                                GameManager.instance.InstantiateCampaignEnemy("green");
                            }
                            else if (rVal < 0.67f) {
                                GameManager.instance.InstantiateCampaignEnemy("yellow");
                            }
                            else {
                                GameManager.instance.InstantiateCampaignEnemy("red");
                            }
                        }
                    }
                }
                break;
            case 21:
                GameManager.instance.InstantiateCampaignEnemy("janissary");
                break;
            case 22:
                GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                break;
            case 23:
                if (UnityEngine.Random.value < 0.5f) {
                    GameManager.instance.InstantiateCampaignEnemy("janissary");
                }
                else {
                    GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                }
                break;
            case 24:
                GameManager.instance.InstantiateCampaignEnemy("templar");
                break;
            case 25:
                GameManager.instance.InstantiateCampaignEnemy("janissary");
                GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                break;
            case 26:
                GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                break;
            case 27:
                // Two spawns, each an even chance of janissary or templar; unlike levels 17, 18
                // and 20, levels from here on do not trim spawns near the count.
                for (int i = 0; i < 2; i++) {
                    if (UnityEngine.Random.value < 0.5f) {
                        GameManager.instance.InstantiateCampaignEnemy("janissary");
                    }
                    else {
                        GameManager.instance.InstantiateCampaignEnemy("templar");
                    }
                }
                break;
            case 28:
                for (int i = 0; i < 3; i++) {
                    float rVal = UnityEngine.Random.value;
                    if (rVal < 0.34f) {
                        GameManager.instance.InstantiateCampaignEnemy("janissary");
                    }
                    else if (rVal < 0.67f) {
                        GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                    }
                    else {
                        GameManager.instance.InstantiateCampaignEnemy("templar");
                    }
                }
                break;
            case 29:
                for (int i = 0; i < 3; i++) {
                    float rVal = UnityEngine.Random.value;
                    // Six bands of roughly one sixth each, across all six enemy kinds.
                    if (rVal < 0.17f) {
                        GameManager.instance.InstantiateCampaignEnemy("green");
                    }
                    else if (rVal < 0.34f) {
                        GameManager.instance.InstantiateCampaignEnemy("yellow");
                    }
                    else if (rVal < 0.5f) {
                        GameManager.instance.InstantiateCampaignEnemy("red");
                    }
                    else if (rVal < 0.67f) {
                        GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                    }
                    else if (rVal < 0.84f) {
                        GameManager.instance.InstantiateCampaignEnemy("janissary");
                    }
                    else {
                        GameManager.instance.InstantiateCampaignEnemy("templar");
                    }
                }
                break;
            case 30:
                for (int i = 0; i < 3; i++) {
                    float rVal = UnityEngine.Random.value;
                    if (rVal < 0.34f) {
                        GameManager.instance.InstantiateCampaignEnemy("janissary");
                    }
                    else if (rVal < 0.67f) {
                        GameManager.instance.InstantiateCampaignEnemy("bogatyr");
                    }
                    else {
                        GameManager.instance.InstantiateCampaignEnemy("templar");
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Marks the game over, then opens the offer screen with CoinsEarned placed between the two
    /// localized halves of the message.
    /// </summary>
    public void CampVictoryX2CoinsScreenShow() {
        GameManager.instance.IsGameOver = true;
        campVictoryX2CoinsScreen.SetActive(true);
        campVictoryX2CoinsText.text = LocalizationManager.Instance.GetText("WATCH_VIDEO_1") + GameManager.instance.CoinsEarned + LocalizationManager.Instance.GetText("WATCH_VIDEO_2");
    }

    /// <summary>
    /// Adds CoinsEarned once more, doubling the level's coins, then runs the normal completion.
    /// </summary>
    public void GiveX2CoinsAfterUnityAd() {
        GameManager.instance.CoinAdd(GameManager.instance.CoinsEarned);
        LevelPassed();
    }

    public void LevelPassed() {
        // The banner is hidden only when the stored ShowAd flag is 1 and the flag on
        // FirebaseController is also set.
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.BannerAdValue) {
            AdmobController.instance.BannerHide();
        }

        // Music volume is turned off here; OnDestroy turns it back on if the MusicOn preference is
        // 1.
        BGMusicController.instance.VolumeOff();
        SoundController.instance.PlayCampaignVictorySound(0);

        GameManager.instance.IsGameOver = true;
        // The offer screen is closed whether LevelPassed was reached directly or through the
        // doubled-coins path.
        campVictoryX2CoinsScreen.SetActive(false);
        
        int currentUnlockedLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        int currentLevel = InventoryController.instance.CampaignLevel;
        // Only finishing the highest unlocked level advances progress; replaying an earlier level
        // leaves both the unlock and the stored level time unchanged. A fresh save defaults to 1,
        // so beating level 1 stores 2.
        if (currentLevel == currentUnlockedLevel) {
            EncryptedPlayerPrefs.SetInt("CampaignUnlockedLevel", currentLevel + 1);

            // Set passed time of level
            SetLevelPassedTime(currentLevel);
        }

        campVictoryScreen.SetActive(true);

        // The duration is truncated to whole seconds before it is added to the played-time total.
        float durationF = Time.time - playTimeStart;
        int durationI = (int)durationF;
        InventoryController.instance.Add2HoursPlayed(durationI);

        TimeSpan t = TimeSpan.FromSeconds(durationI);
        // Formats as hh:mm:ss; for example, 3725 seconds gives 01:02:05.
        string durationText = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);

        // The high score line shows the stored SingleMaxKillStreak, not a value from this level.
        int maxKillStreak = EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0);
        // The kill line shows the level's target count, which the score had to reach to get here,
        // rather than a separate tally.
        totalKillsText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + LevelEnemyCounts[InventoryController.instance.CampaignLevel - 1];
        highScoreText.text = LocalizationManager.Instance.GetText("HIGHSCORE") + maxKillStreak;
        coinsEarnedText.text = LocalizationManager.Instance.GetText("COINS_EARNED") + GameManager.instance.CoinsEarned;
        timePlayedText.text = LocalizationManager.Instance.GetText("TIME_PLAYED") + durationText;
    }

    /// <summary>
    /// Stores, under keys built from townNo, a past time and the interval used to compute it. The
    /// interval is 6 hours (21600 seconds) in about 80% of calls, 4 hours when the roll is under
    /// 0.1 and 8 hours when it is over 0.9.
    /// </summary>
    void SetLevelPassedTime(int townNo) {
        float timeInterval = 6 * 60 * 60;
        float rnd = UnityEngine.Random.value;
        if (rnd < 0.1f) {
            timeInterval = 4 * 60 * 60;
        }
        else if (rnd > 0.9f) {
            timeInterval = 8 * 60 * 60;
        }
        DateTime levelPassedBefore = DateTime.Now.Subtract(TimeSpan.FromSeconds(timeInterval));
        // Local time is written as six comma-separated numbers, year first and seconds last, with
        // no zero padding, so any reader of the key must split it the same way.
        string dateTimeStr = levelPassedBefore.Year + "," + levelPassedBefore.Month + "," + levelPassedBefore.Day + "," +
                            levelPassedBefore.Hour + "," + levelPassedBefore.Minute + "," + levelPassedBefore.Second;

        EncryptedPlayerPrefs.SetString("CampaignTown" + townNo + "StartTime", dateTimeStr);
        EncryptedPlayerPrefs.SetFloat("CampaignTown" + townNo + "TimeInterval", timeInterval);

        // Every fifth level sets one flag, numbered townNo / 5: level 5 sets screen 1 and level 30
        // sets screen 6.
        if (townNo == 5) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen1", 1);
        }
        else if (townNo == 10) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen2", 1);
        }
        else if (townNo == 15) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen3", 1);
        }
        else if (townNo == 20) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen4", 1);
        }
        else if (townNo == 25) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen5", 1);
        }
        else if (townNo == 30) {
            EncryptedPlayerPrefs.SetInt("CampaignFogUnlockScreen6", 1);
        }
    }

    /// <summary>
    /// Stops any victory or defeat sound and, if the MusicOn preference is 1 (the default), turns
    /// background music back on, undoing the VolumeOff from LevelPassed.
    /// </summary>
    private void OnDestroy() {
        SoundController.instance.StopVictoryDefeatSound();
        int musicOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);

        if (musicOn == 1) {
            BGMusicController.instance.VolumeOn();
        }
    }
}
