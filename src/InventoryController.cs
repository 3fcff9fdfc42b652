/*
 * Holds the player's gear inventory for the session. For six categories it keeps a fixed catalog,
 * the owned subset and the equipped item, and mirrors ownership and selection into
 * EncryptedPlayerPrefs. Start loads the saved state, then grants and equips the Standard item of
 * every category. The Bought and SetCurrent methods read the owned lists, so they must not run
 * before Start. Buying persists a flag and equips the item, and SetCurrent methods accept only
 * owned items. The Janissary, Bogatyr and Templar characters pull in a matching bow, armor and
 * helmet, while buying most other gear drops back to the Standard character. It also carries match
 * settings and lifetime stat counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryController : SingletonBehaviour<InventoryController>
{
    /// <summary>
    /// Catalogs of every item per category. GetOwnedItems walks them in this order, so the owned
    /// lists start in catalog order. An item left out of a catalog is never loaded as owned, even
    /// when its flag is saved.
    /// </summary>
    List<CharacterType> allCharacterTypes = new List<CharacterType>() { CharacterType.Standard, CharacterType.Janissary, CharacterType.Bogatyr, CharacterType.Templar };
    List<ArrowType> allArrowTypes = new List<ArrowType>() { ArrowType.Standard, ArrowType.Flamed, ArrowType.Strong };
    List<BowType> allBowTypes = new List<BowType>() { BowType.Standard, BowType.Bow1, BowType.Bow2, BowType.Bow3, BowType.Bow4, BowType.Bow5, BowType.SorcererBow, BowType.ElvisBow, BowType.Chukonu, BowType.Janissary, BowType.Bogatyr, BowType.Templar };
    List<HelmetType> allHelmetTypes = new List<HelmetType>() { HelmetType.Standard, HelmetType.Helmet1, HelmetType.Helmet2, HelmetType.Helmet3, HelmetType.Helmet4, HelmetType.Helmet5, HelmetType.SorcererHat, HelmetType.ElvisWig, HelmetType.TopHat, HelmetType.Sombrero, HelmetType.GreenHat, HelmetType.FootballHelmet, HelmetType.Janissary, HelmetType.Bogatyr, HelmetType.Templar };
    List<ArmorType> allArmorTypes = new List<ArmorType>() { ArmorType.Standard, ArmorType.Armor1, ArmorType.Armor2, ArmorType.Armor3, ArmorType.Armor4, ArmorType.Armor5, ArmorType.SorcererArmor, ArmorType.ElvisArmor, ArmorType.Janissary, ArmorType.Bogatyr, ArmorType.Templar };
    List<ShieldType> allShieldTypes = new List<ShieldType>() { ShieldType.Standard, ShieldType.Long, ShieldType.Permeable };
    /// <summary>
    /// Pool of bot names, which InitializeMultiAvailableBotNames copies into
    /// multiAvailableBotNames.
    /// </summary>
    string[] multiBotNames = { "eddy", "koky", "ibby", "zally", "ebby", "gogy", "çaçy", "ernesto", "karl", "marxBeard", "isyankar_61", "rudolf", "walter_white", "saul_goodman", "killerBee", "machinegun", "bazooka", "ak47", "sharpshooter", "MikeTyson", "eto", "TrumpsHair", "patronus", "crazy2004", "BigDog", "CounterTerrorist", "brexit", "psycho", "dexterMorgan", "tinkywinky", "ironMan", "PowerRanger", "Head_shooter", "GonnaKillYou", "legolas34", "özelTim", "bordo_bereli", "mitrailleuse", "JackTheTank", "michelle", "blueFalcon", "AlanTuring", "THEKING", "belieber2017", "花", "梦想家", "コタク", "射手", "sandman", "pikachu", "ExtremeVetting", "Acun", "Ottoman1453", "janissary", "archerGirl", "amazon", "BillSteve", "Toronto", "popeye", "bolty", "TNT", "hipster77", "HWNDU", "zaga", "queen", "punkisdead", "yorick", "snowwhite", "BigBadWolf", "teletubby", "rutte", "David000", "kickboxer", "michonne", "rickGrimes", "deadman", "Harry", "Excalib0r", "pixelcaster", "HarryPotter" };

    public List<CharacterType> AllCharacterTypes { get { return allCharacterTypes; } }
    public List<ArrowType> AllArrowTypes { get { return allArrowTypes; } }
    public List<BowType> AllBowTypes { get { return allBowTypes; } }
    public List<HelmetType> AllHelmetTypes { get { return allHelmetTypes; } }
    public List<ArmorType> AllArmorTypes { get { return allArmorTypes; } }
    public List<ShieldType> AllShieldTypes { get { return allShieldTypes; } }

    /// <summary>
    /// Equipped item per category, saved under the CurrentX keys as the enum's integer value, so
    /// renumbering an enum changes what a saved game loads.
    /// </summary>
    CharacterType currentCharacter;
    ArrowType currentArrow;
    BowType currentBow;
    HelmetType currentHelmet;
    ArmorType currentArmor;
    ShieldType currentShield;

    public CharacterType CurrentCharacter { get { return currentCharacter; } }
    public ArrowType CurrentArrow { get { return currentArrow; } }
    public BowType CurrentBow { get { return currentBow; } }
    public HelmetType CurrentHelmet { get { return currentHelmet; } }
    public ArmorType CurrentArmor { get { return currentArmor; } }
    public ShieldType CurrentShield { get { return currentShield; } }

    CharacterType tryCharacter;
    ArrowType tryArrow;
    BowType tryBow;
    HelmetType tryHelmet;
    ArmorType tryArmor;
    ShieldType tryShield;

    public CharacterType TryCharacter { get { return tryCharacter; } set { tryCharacter = value; } }
    public ArrowType TryArrow { get { return tryArrow; } set { tryArrow = value; } }
    public BowType TryBow { get { return tryBow; } set { tryBow = value; } }
    public HelmetType TryHelmet { get { return tryHelmet; } set { tryHelmet = value; } }
    public ArmorType TryArmor { get { return tryArmor; } set { tryArmor = value; } }
    public ShieldType TryShield { get { return tryShield; } set { tryShield = value; } }

    /// <summary>
    /// Built by GetOwnedItems during Start and null until then.
    /// </summary>
    List<CharacterType> ownedCharacters;
    List<ArrowType> ownedArrows;
    List<BowType> ownedBows;
    List<HelmetType> ownedHelmets;
    List<ArmorType> ownedArmors;
    List<ShieldType> ownedShields;

    public List<CharacterType> OwnedCharacters { get { return ownedCharacters; } }
    public List<ArrowType> OwnedArrows { get { return ownedArrows; } }
    public List<BowType> OwnedBows { get { return ownedBows; } }
    public List<HelmetType> OwnedHelmets { get { return ownedHelmets; } }
    public List<ArmorType> OwnedArmors { get { return ownedArmors; } }
    public List<ShieldType> OwnedShields { get { return ownedShields; } }

    int shopReturnCategory;

    public int ShopReturnCategory { get { return shopReturnCategory; } set { shopReturnCategory = value; } }

    bool multiPlayWithBot;
    string multiPlayerName;
    string multiEnemyName;
    List<string> multiAvailableBotNames;
    int[] multiBotItems;

    public bool MultiPlayWithBot { get { return multiPlayWithBot; } set { multiPlayWithBot = value; } }
    public string MultiPlayerName { get { return multiPlayerName; } set { multiPlayerName = value; } }
    public string MultiEnemyName { get { return multiEnemyName; } set { multiEnemyName = value; } }
    public List<string> MultiAvailableBotNames { get { return multiAvailableBotNames; } }
    public int[] MultiBotItems { get { return multiBotItems; } set { multiBotItems = value; } }

    bool campaignMode;
    int campaignLevel;
    int campaignAutoCollectedCoinCnt;

    public bool CampaignMode { get { return campaignMode; } set { campaignMode = value; } }
    public int CampaignLevel { get { return campaignLevel; } set { campaignLevel = value; } }
    public int CampaignAutoCollectedCoinCnt { get { return campaignAutoCollectedCoinCnt; } set { campaignAutoCollectedCoinCnt = value; } }

    int dragonLevel = 31;
    public int DragonLevel { get { return dragonLevel; } set { dragonLevel = value; } }

    bool leaderboardShow = false;
    public bool LeaderboardShow { get { return leaderboardShow; } set { leaderboardShow = value; } }

    bool dailyRewardShow = false;
    public bool DailyRewardShow { get { return dailyRewardShow; } set { dailyRewardShow = value; } }

    void Start()
    {
       
        // This must run first, because every Bought call in SetDefaultItems checks these lists
        // with Contains.
        GetOwnedItems();
        // On a first launch this grants and equips the Standard items. Once they are saved as
        // owned, every Bought call finds them owned and does nothing, so the saved selection
        // loaded above stays.
        SetDefaultItems();
        InitializeMultiAvailableBotNames();

        CampaignAutoCollectedCoinCnt = 0;

        dailyRewardShow = true;


        // Keeps this object, and with it the loaded inventory and session flags, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void InitializeMultiAvailableBotNames()
    {
        // A fresh copy on every call, so removing names from the available list leaves
        // multiBotNames untouched and a later call refills the full pool.
        multiAvailableBotNames = new List<string>();

        for (int i = 0; i < multiBotNames.Length; i++)
        {
            multiAvailableBotNames.Add(multiBotNames[i]);
        }
    }

    /// <summary>
    /// A type counts as owned when the int stored under its bare enum name is 1, and a missing key
    /// reads as 0. Names repeat across categories: Standard is in all six, and Janissary, Bogatyr
    /// and Templar are in four. Types with the same name share one key, so one saved flag marks
    /// each of them owned.
    /// </summary>
    void GetOwnedItems()
    {
        ownedCharacters = new List<CharacterType>();
        for (int i = 0; i < allCharacterTypes.Count; i++)
        {
            CharacterType character = allCharacterTypes[i];
            if (EncryptedPlayerPrefs.GetInt(character.ToString(), 0) == 1)
            {
                ownedCharacters.Add(character);
            }
        }
        // A missing key gives 0 cast to the enum. The loaded value is not checked against
        // ownedCharacters, and the same holds for the other CurrentX reads below.
        currentCharacter = (CharacterType)EncryptedPlayerPrefs.GetInt("CurrentCharacter", 0);

        ownedArrows = new List<ArrowType>();
        for (int i = 0; i < allArrowTypes.Count; i++)
        {
            ArrowType arrow = allArrowTypes[i];
            if (EncryptedPlayerPrefs.GetInt(arrow.ToString(), 0) == 1)
            {
                ownedArrows.Add(arrow);
            }
        }
        currentArrow = (ArrowType)EncryptedPlayerPrefs.GetInt("CurrentArrow", 0);

        ownedBows = new List<BowType>();
        for (int i = 0; i < allBowTypes.Count; i++)
        {
            BowType bow = allBowTypes[i];
            if (EncryptedPlayerPrefs.GetInt(bow.ToString(), 0) == 1)
            {
                ownedBows.Add(bow);
            }
        }
        currentBow = (BowType)EncryptedPlayerPrefs.GetInt("CurrentBow", 0);

        ownedHelmets = new List<HelmetType>();
        for (int i = 0; i < allHelmetTypes.Count; i++)
        {
            HelmetType helmet = allHelmetTypes[i];
            if (EncryptedPlayerPrefs.GetInt(helmet.ToString(), 0) == 1)
            {
                ownedHelmets.Add(helmet);
            }
        }
        currentHelmet = (HelmetType)EncryptedPlayerPrefs.GetInt("CurrentHelmet", 0);

        ownedArmors = new List<ArmorType>();
        for (int i = 0; i < allArmorTypes.Count; i++)
        {
            ArmorType armor = allArmorTypes[i];
            if (EncryptedPlayerPrefs.GetInt(armor.ToString(), 0) == 1)
            {
                ownedArmors.Add(armor);
            }
        }
        currentArmor = (ArmorType)EncryptedPlayerPrefs.GetInt("CurrentArmor", 0);

        ownedShields = new List<ShieldType>();
        for (int i = 0; i < allShieldTypes.Count; i++)
        {
            ShieldType shield = allShieldTypes[i];
            if (EncryptedPlayerPrefs.GetInt(shield.ToString(), 0) == 1)
            {
                ownedShields.Add(shield);
            }
        }
        currentShield = (ShieldType)EncryptedPlayerPrefs.GetInt("CurrentShield", 0);
    }

    /// <summary>
    /// CharacterBought comes last. On a first run it calls SetCurrentCharacter(Standard), which
    /// re-equips the Standard bow, armor and helmet, and that only takes effect because those
    /// pieces were granted just above.
    /// </summary>
    void SetDefaultItems()
    {
        ArrowBought(ArrowType.Standard);
        BowBought(BowType.Standard);
        HelmetBought(HelmetType.Standard);
        ArmorBought(ArmorType.Standard);
        ShieldBought(ShieldType.Standard);
        CharacterBought(CharacterType.Standard);
    }

    /// <summary>
    /// Returns the seconds left in a two-hour window that starts at the saved Chukonu start time,
    /// or -1 when no start time is saved. The result goes negative once the window has passed.
    /// </summary>
    public double GetChukonuRemainingTime()
    {

        float limitTime = 7200;

        string chukonuStartTime = EncryptedPlayerPrefs.GetString("ChukonuStartTime", string.Empty);

        if (chukonuStartTime != string.Empty)
        {
            // Expects six comma-separated integers in this order: year, month, day, hour, minute,
            // second. They are compared against DateTime.Now, the local clock.
            string[] arr = chukonuStartTime.Split(new string[] { "," }, System.StringSplitOptions.None);

            System.DateTime startingTime = new System.DateTime(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]), int.Parse(arr[4]), int.Parse(arr[5]));

            // Example: a start of 10:00:00 plus 7200 seconds gives 12:00:00, and at 11:30:00 the
            // span is 1800 seconds. At 12:10:00 it is -600.
            System.TimeSpan span = startingTime.AddSeconds(limitTime).Subtract(System.DateTime.Now);

            return span.TotalSeconds;
        }

        return -1;
    }

    /// <summary>
    /// Only acts on a character not already owned. It grants the character, grants its gear set if
    /// it has one, saves the flag and then equips the character with its set.
    /// </summary>
    public void CharacterBought(CharacterType type)
    {
        if (!ownedCharacters.Contains(type))
        {
            ownedCharacters.Add(type);

            // The set pieces are granted before the SetCurrentCharacter call below, because that
            // call equips each piece only if it is owned. Each Bought call here may first switch
            // the current character to Standard, which the final SetCurrentCharacter then
            // replaces.
            if (type == CharacterType.Janissary)
            {
                InventoryController.instance.BowBought(BowType.Janissary);
                InventoryController.instance.ArmorBought(ArmorType.Janissary);
                InventoryController.instance.HelmetBought(HelmetType.Janissary);
            }
            else if (type == CharacterType.Bogatyr)
            {
                InventoryController.instance.BowBought(BowType.Bogatyr);
                InventoryController.instance.ArmorBought(ArmorType.Bogatyr);
                InventoryController.instance.HelmetBought(HelmetType.Bogatyr);
            }
            else if (type == CharacterType.Templar)
            {
                InventoryController.instance.BowBought(BowType.Templar);
                InventoryController.instance.ArmorBought(ArmorType.Templar);
                InventoryController.instance.HelmetBought(HelmetType.Templar);
            }
           

            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentCharacter(type);
        }
    }

    public void ArrowBought(ArrowType type)
    {
        if (!ownedArrows.Contains(type))
        {
            ownedArrows.Add(type);
            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentArrow(type);
        }
    }

    /// <summary>
    /// Chukonu is the only bow whose purchase keeps a special character. Any other new bow first
    /// switches to the Standard character, which re-equips the Standard bow, armor and helmet, and
    /// then this bow is equipped over the Standard bow.
    /// </summary>
    public void BowBought(BowType type)
    {
        if (!ownedBows.Contains(type))
        {
            if (type != BowType.Chukonu)
            {
                if (currentCharacter != CharacterType.Standard)
                {
                    SetCurrentCharacter(CharacterType.Standard);
                }
            }

            ownedBows.Add(type);
            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentBow(type);
        }
    }


    /// <summary>
    /// Clears the saved flag even when the bow is not in the owned list. If the bow was owned, it
    /// is removed and whichever bow is now last in ownedBows is equipped, even if the removed bow
    /// was not the one in use. Example: with owned bows [Standard, Bow1, Chukonu], returning
    /// Chukonu equips Bow1.
    /// </summary>
    public void BowReturn(BowType type)
    {
       
            EncryptedPlayerPrefs.SetInt(type.ToString(), 0);
            if (ownedBows.Contains(type))
            {
                ownedBows.Remove(type);
                SetCurrentBow(ownedBows[ownedBows.Count - 1]);

            }
       
    }

    /// <summary>
    /// Unlike BowBought there is no exception here: any new helmet, including a set helmet granted
    /// by CharacterBought, first drops a special character back to Standard.
    /// </summary>
    public void HelmetBought(HelmetType type)
    {
        if (!ownedHelmets.Contains(type))
        {
            if (currentCharacter != CharacterType.Standard)
            {
                SetCurrentCharacter(CharacterType.Standard);
            }

            ownedHelmets.Add(type);
            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentHelmet(type);
        }
    }

    /// <summary>
    /// Same flow as HelmetBought. Any new armor resets a special character to Standard before the
    /// armor is equipped.
    /// </summary>
    public void ArmorBought(ArmorType type)
    {
        if (!ownedArmors.Contains(type))
        {
            if (currentCharacter != CharacterType.Standard)
            {
                SetCurrentCharacter(CharacterType.Standard);
            }

            ownedArmors.Add(type);
            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentArmor(type);
        }
    }

    /// <summary>
    /// Shields and arrows have no tie to characters, so buying one never changes the current
    /// character.
    /// </summary>
    public void ShieldBought(ShieldType type)
    {
        if (!ownedShields.Contains(type))
        {
            ownedShields.Add(type);
            EncryptedPlayerPrefs.SetInt(type.ToString(), 1);
            SetCurrentShield(type);
        }
    }

    /// <summary>
    /// Returns false and changes nothing for an unowned character. Otherwise it saves the choice
    /// and equips the matching set: the set bow, armor and helmet for the three special characters,
    /// and the Standard ones for any other.
    /// </summary>
    public bool SetCurrentCharacter(CharacterType type)
    {
        if (ownedCharacters.Contains(type))
        {
            currentCharacter = type;
            EncryptedPlayerPrefs.SetInt("CurrentCharacter", (int)type);

            // Each SetCurrent call below keeps the old piece when the named piece is not owned, so
            // a character can end up shown with mismatched gear if its set pieces' flags are
            // absent.
            if (type == CharacterType.Janissary)
            {
                this.SetCurrentBow(BowType.Janissary);
                this.SetCurrentArmor(ArmorType.Janissary);
                this.SetCurrentHelmet(HelmetType.Janissary);
            }
            else if (type == CharacterType.Bogatyr)
            {
                this.SetCurrentBow(BowType.Bogatyr);
                this.SetCurrentArmor(ArmorType.Bogatyr);
                this.SetCurrentHelmet(HelmetType.Bogatyr);
            }
            else if (type == CharacterType.Templar)
            {
                this.SetCurrentBow(BowType.Templar);
                this.SetCurrentArmor(ArmorType.Templar);
                this.SetCurrentHelmet(HelmetType.Templar);
            }
            else
            {
                this.SetCurrentBow(BowType.Standard);
                this.SetCurrentArmor(ArmorType.Standard);
                this.SetCurrentHelmet(HelmetType.Standard);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same pattern for every category: the item is equipped and saved only if owned, and the
    /// return value says whether that happened.
    /// </summary>
    public bool SetCurrentArrow(ArrowType type)
    {
        if (ownedArrows.Contains(type))
        {
            currentArrow = type;
            EncryptedPlayerPrefs.SetInt("CurrentArrow", (int)type);
            return true;
        }

        return false;
    }

    public bool SetCurrentBow(BowType type)
    {
        if (ownedBows.Contains(type))
        {
            currentBow = type;
            EncryptedPlayerPrefs.SetInt("CurrentBow", (int)type);
            return true;
        }

        return false;
    }

    public bool SetCurrentHelmet(HelmetType type)
    {
        if (ownedHelmets.Contains(type))
        {
            currentHelmet = type;
            EncryptedPlayerPrefs.SetInt("CurrentHelmet", (int)type);
            return true;
        }

        return false;
    }

    public bool SetCurrentArmor(ArmorType type)
    {
        if (ownedArmors.Contains(type))
        {
            currentArmor = type;
            EncryptedPlayerPrefs.SetInt("CurrentArmor", (int)type);
            return true;
        }

        return false;
    }

    public bool SetCurrentShield(ShieldType type)
    {
        if (ownedShields.Contains(type))
        {
            currentShield = type;
            EncryptedPlayerPrefs.SetInt("CurrentShield", (int)type);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each Add2 method does a read, add and write on a saved counter, and a missing key starts
    /// from 0.
    /// </summary>
    public void Add2CoinsSpent(int coins)
    {
        int val = EncryptedPlayerPrefs.GetInt("CoinsSpent", 0) + coins;
        EncryptedPlayerPrefs.SetInt("CoinsSpent", val);
    }

    public void Add2HoursPlayed(int t)
    {
        int val = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0) + t;
        EncryptedPlayerPrefs.SetInt("HoursPlayed", val);
    }

    /// <summary>
    /// Stores k as given and replaces the saved value without comparing it to the old one.
    /// </summary>
    public void SetSingleMaxKillStreak(int k)
    {
        EncryptedPlayerPrefs.SetInt("SingleMaxKillStreak", k);
    }

    public void Add2SingleTotalKills(int k)
    {
        int val = EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0) + k;
        EncryptedPlayerPrefs.SetInt("SingleTotalKills", val);
    }

    public void Add2SingleTotalDeaths(int d)
    {
        int val = EncryptedPlayerPrefs.GetInt("SingleTotalDeaths", 0) + d;
        EncryptedPlayerPrefs.SetInt("SingleTotalDeaths", val);
    }

    public void Add2MultiTotalKills(int k)
    {
        int val = EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0) + k;
        EncryptedPlayerPrefs.SetInt("MultiTotalKills", val);
    }

    public void Add2MultiTotalDeaths(int d)
    {
        int val = EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0) + d;
        EncryptedPlayerPrefs.SetInt("MultiTotalDeaths", val);
    }
}
