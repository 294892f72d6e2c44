/*
 * Holds one hero's saved player state: hero level, the selected skills, units and items, a level
 * definition per unit, dungeon and stage progress, bonus stages, currency and tutorial flags. It
 * moves that state between memory and the key/value and list store behind UserProfileManager, plus
 * PlayerPrefs for bonus-stage times. The constructor calls LoadUserProfile, which resets every
 * field, then reads keys prefixed with the hero key and turns each stored level number into an
 * ObjectLevelDefinition through the matching Manager configuration. During play, Advance moves
 * currentLevel forward and raises levelProgress, which IsReplay, IsStageUnlocked and
 * GetLastDungeon read. LoadPresetUserProfile overrides the loaded loadout in memory, and the Save
 * methods write state back under the same key strings that loading reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserProfile
{
    /// <summary>
    /// Separates the flattened dungeon,stage pairs in the "_LevelProgress" string;
    /// SaveLevelProgress joins with it and LoadUserProfile splits on it.
    /// </summary>
    private const char delimiter = ',';
    private GamePlayMode playMode;
    /// <summary>
    /// Slot 0 of currentLevel holds the dungeon id and slot 1 (STAGE_INDEX) the stage number.
    /// </summary>
    private const int MAP_INDEX = 0;
    private const int STAGE_INDEX = 1;

    private string heroKey;
    private string ingameHeroKey;
    private int heroLevel;

    private List<String> selectedSP;
    private Dictionary<String, ObjectLevelDefinition> spLevel;
    private Dictionary<String, ObjectLevelDefinition> allSupportLevel;
    private int spSlot;
    private int spSlotLimit;

    private List<String> selectedAutoHero;
    private Dictionary<String, ObjectLevelDefinition> allAutoHeroLevel;
    private Dictionary<String, ObjectLevelDefinition> allArmyLevel;
    private int autoHeroSlot;
    private int summonLimit;
    private List<String> selectedArmy;
    private List<String> selectedSummonArmy;


    private List<String> activatedItem;
    private Dictionary<String, int> beforeGameItemQty;
    /// <summary>
    /// Keyed by slot number; LoadUserProfile fills, and SaveSlotItemKey clears, exactly slots 0 and
    /// 1.
    /// </summary>
    private Dictionary<int, List<string>> slotItemKey;
    private Dictionary<String, int> inGameItemQty;
    /// <summary>
    /// Entry i is dropped from allAutoHeroLevel when the last digit of heroKey is i + 1, so a hero
    /// key ending in "2" loses "B02".
    /// </summary>
    private String[] SUMMON_HERO_KEY = {"B01", "B02", "B03"};


    /// <summary>
    /// Dungeon most recently unlocked by Advance; written through the NewDungeon setter, read back
    /// as 0 when nothing is stored.
    /// </summary>
    private int newDungeon;

    private int coins;
    private int gems;
    private int unlockNoteLevel;
    private int unlockNoteDungeon;
    private int unlockNoteLevelInMap;

    private bool watchedOpening;
    private bool passedTutorial;


    /// <summary>
    /// Dungeon id to highest stage reached. A dungeon counts as unlocked exactly when it has a key
    /// here.
    /// </summary>
    private Dictionary<int, int> levelProgress = new Dictionary<int, int>();

    /// <summary>
    /// Stage numbers cleared on the bonus map, recorded by Advance.
    /// </summary>
    private List<int> bounsStages = new List<int>();

    /// <summary>
    /// The selected [dungeon, stage] pair, exposed as CurrentDungeon and CurrentStage.
    /// </summary>
    private int[] currentLevel = new int[2];

    /// <summary>
    /// One time per extra stage in DungeonConfig.ExtraStages; bonus stage n is at index n - 1.
    /// </summary>
    private List<DateTime> bonusStageLastPlayedTime = new List<DateTime>();

    private int mpLevel;

    private UserProfileManager userProfileMgr;

    /// <summary>
    /// heroKey must be set before LoadUserProfile runs, because every storage key it reads is built
    /// from it.
    /// </summary>
    public UserProfile(UserProfileManager userProfileMgr, String heroKey)
    {
        this.heroKey = heroKey;
        this.userProfileMgr = userProfileMgr;
        this.LoadUserProfile();
    }


    /// <summary>
    /// Set to true only by Advance after the last stage of the last dungeon; ResetUserProfile and
    /// LoadUserProfile leave it unchanged.
    /// </summary>
    public bool IsGameEnded { get; set; }


    public GamePlayMode GameMode
    {
        get { return playMode; }
        set { playMode = value; }
    }

    public String HeroKey
    {
        get { return heroKey; }
        set { heroKey = value; }
    }

    /// <summary>
    /// The hero actually used in play. LoadUserProfile sets it to heroKey, and
    /// LoadPresetUserProfile may replace it with a preset hero.
    /// </summary>
    public String IngameHeroKey
    {
        get { return ingameHeroKey; }
        set { ingameHeroKey = value; }
    }
    public int HeroLevel
    {
        get { return heroLevel; }
        set { heroLevel = value; }
    }



    public List<String> SelectedSP
    {
        get { return selectedSP; }
        set { selectedSP = value; }
    }
    public Dictionary<String, ObjectLevelDefinition> SPLevel
    {
        get { return spLevel; }
        set { spLevel = value; }
    }
    public Dictionary<String, ObjectLevelDefinition> AllSupportLevel
    {
        get { return allSupportLevel; }
        set { allSupportLevel = value; }
    }
    public int SpSlot
    {
        get { return spSlot; }
        set { spSlot = value; }
    }
    public int SpSlotLimit
    {
        get { return spSlotLimit; }
        set { spSlotLimit = value; }
    }

    public List<String> SelectedAutoHero
    {
        get { return selectedAutoHero; }
        set { selectedAutoHero = value; }
    }
    public Dictionary<String, ObjectLevelDefinition> AllAutoHeroLevel
    {
        get { return allAutoHeroLevel; }
        set { allAutoHeroLevel = value; }
    }
    public Dictionary<String, ObjectLevelDefinition> AllArmyLevel
    {
        get { return allArmyLevel; }
        set { allArmyLevel = value; }
    }
    public int AutoHeroSlot
    {
        get { return autoHeroSlot; }
        set { autoHeroSlot = value; }
    }
    public int SummonLimit
    {
        get { return summonLimit; }
        set { summonLimit = value; }
    }

    public List<String> SelectedArmy
    {
        get { return selectedArmy; }
        set { selectedArmy = value; }
    }
    public List<String> SelectedSummonArmy
    {
        get { return selectedSummonArmy; }
        set { selectedSummonArmy = value; }
    }

    public List<String> ActivatedItem
    {
        get { return activatedItem; }
        set { activatedItem = value; }
    }
    public Dictionary<String, int> BeforeGameItemQty
    {
        get { return beforeGameItemQty; }
        set { beforeGameItemQty = value; }
    }
    public Dictionary<int, List<string>> SlotItemKey
    {
        get { return slotItemKey; }
        set { slotItemKey = value; }
    }
    public Dictionary<String, int> InGameItemQty
    {
        get { return inGameItemQty; }
        set { inGameItemQty = value; }
    }

    public Dictionary<int, int> LevelProgress
    {
        get { return levelProgress; }
        set { levelProgress = value; }
    }

    public List<int> BounsStages
    {
        get { return bounsStages; }
        set { bounsStages = value; }
    }
    /// <summary>
    /// Writes currentLevel only; levelProgress and saved data are not touched.
    /// </summary>
    public int CurrentDungeon
    {
        get { return currentLevel[MAP_INDEX]; }
        set { currentLevel[MAP_INDEX] = value; }
    }
    public int CurrentStage
    {
        get { return currentLevel[STAGE_INDEX]; }
        set { currentLevel[STAGE_INDEX] = value; }
    }

    /// <summary>
    /// Returns the live list; entries are replaced by SaveBounsStageLastPlayedTime.
    /// </summary>
    public List<DateTime> BonusStageLastPlayedTime
    {
        get { return bonusStageLastPlayedTime; }
    }
    public int Coins
    {
        get { return coins; }
        set { this.coins = value; }
    }
    public int Gems
    {
        get { return gems; }
        set { this.gems = value; }
    }
    public int UnlockNotificationLevel
    {
        get { return unlockNoteLevel; }
        set { this.unlockNoteLevel = value; }
    }
    public int UnlockNotificationDungeon
    {
        get { return unlockNoteDungeon; }
        set { this.unlockNoteDungeon = value; }
    }
    public int UnlockNotiLevelInMap
    {
        get { return unlockNoteLevelInMap; }
        set { this.unlockNoteLevelInMap = value; }
    }
    public bool isWatchedOpening
    {
        get { return watchedOpening; }
        set { this.watchedOpening = value; }
    }
    public bool isPassedTutorial
    {
        get { return passedTutorial; }
        set { this.passedTutorial = value; }
    }

    public int MPLevel
    {
        get { return mpLevel; }
        set { this.mpLevel = value; }
    }

    /// <summary>
    /// Returns false when the selected dungeon has no progress. Otherwise it compares
    /// DungeonConfig's stage level for the furthest recorded dungeon and stage with that of the
    /// current selection. Replay is true when the furthest point ranks higher, or when the current
    /// dungeon's recorded progress equals 21. Example: progress {1:10, 2:3} with dungeon 1 stage 5
    /// selected is a replay if GetStageLevel(2,3) is greater than GetStageLevel(1,5).
    /// </summary>
    public bool IsReplay()
    {
        if (!LevelProgress.ContainsKey(CurrentDungeon))
            return false;

        return (Manager.DungeonConfig.GetStageLevel(GetLastDungeon(), GetLastStage(GetLastDungeon()))
					> Manager.DungeonConfig.GetStageLevel(CurrentDungeon, CurrentStage) || LevelProgress[CurrentDungeon] == 21);
    }

    /// <summary>
    /// Called after a stage is cleared. On normal maps it steps the stage, raises the recorded
    /// progress and rolls over to the next dungeon. Example: dungeon 1 has 10 stages and stage 10
    /// is cleared, so stage becomes 11 and levelProgress[1] becomes 11. If dungeon 2 exists, it is
    /// unlocked at 1, saved and flagged as NewDungeon, and the stage resets to 1. If dungeon 1 is
    /// the last one, the dungeon stays 1, the stage is clamped to 10 and IsGameEnded is set, while
    /// levelProgress[1] keeps 11.
    /// </summary>
    public void Advance()
    {
        int stagenum = 0;

        //Normal
        if (CurrentDungeon != DungeonConfiguration.BONUS_MAP)
        {
            currentLevel[STAGE_INDEX]++;
            Debug.Log("Advance :" + currentLevel[STAGE_INDEX]);
            if (levelProgress.ContainsKey(currentLevel[MAP_INDEX]))
            {
                // Progress is only raised, so replaying an earlier stage never lowers the stored
                // maximum.
                if (currentLevel[STAGE_INDEX] > levelProgress[currentLevel[MAP_INDEX]])
                {
                    levelProgress[currentLevel[MAP_INDEX]] = currentLevel[STAGE_INDEX];
                }
            }
            else
            {
                levelProgress.Add(currentLevel[MAP_INDEX], currentLevel[STAGE_INDEX]);
            }

            stagenum = Manager.DungeonConfig.GetTotalStages(currentLevel[MAP_INDEX]);
            //Unlock
            if (currentLevel[STAGE_INDEX] > stagenum)
            {
                currentLevel[MAP_INDEX]++;
                int total = Manager.DungeonConfig.GetTotalDungeons();
                if (currentLevel[MAP_INDEX] > total)
                {
                    Debug.Log("Advance IsGameEnded :" + currentLevel[STAGE_INDEX]);
                    currentLevel[MAP_INDEX]--;
                    if (currentLevel[STAGE_INDEX] > stagenum)
                    {
                        currentLevel[STAGE_INDEX] = stagenum;
                        IsGameEnded = true;
                    }
                }
                else
                {
                    Debug.Log("Advance NotGameEnded:" + currentLevel[STAGE_INDEX]);
                    if (!levelProgress.ContainsKey(currentLevel[MAP_INDEX]))
                    {
                        levelProgress.Add(currentLevel[MAP_INDEX], 1);
                        // Saved only when a dungeon is first unlocked; other progress changes stay
                        // in memory until SaveLevelProgress or SaveUserProfile is called.
                        this.SaveLevelProgress();
                        NewDungeon = currentLevel[MAP_INDEX];
                    }
                    // The stage goes back to 1 even when the next dungeon was already unlocked
                    // earlier.
                    currentLevel[STAGE_INDEX] = 1;
                }
            }
        }
        //Bouns
        else
        {
            // Bonus stages do not move currentLevel. Each stage number is recorded once and the
            // list is saved at that point.
            if (!bounsStages.Contains(CurrentStage))
            {
                bounsStages.Add(CurrentStage);
                this.SaveBounsStage();
            }
            Debug.Log("Advance Bouns stages:" + currentLevel[MAP_INDEX] + " " + currentLevel[STAGE_INDEX]);
        }

    }



    /// <summary>
    /// The setter writes to storage only when the value differs, so assigning the same dungeon
    /// again does nothing.
    /// </summary>
    public int NewDungeon
    {
        get { return newDungeon; }
        set
        {
            if (value != newDungeon)
            {
                userProfileMgr.AddKeyPairConfig(heroKey+"_NewDungeon", value.ToString());
                newDungeon = value;
            }
        }
    }

    //For world map latest stage start point 
    public int GetLastDungeon()
    {
        // Highest dungeon key in levelProgress, or 0 when it is empty; used as the world-map start
        // point.
        int last = 0;
        foreach (int level in levelProgress.Keys)
        {
            last = Math.Max(level, last);
        }
        return last;
    }

    /// <summary>
    /// Indexes levelProgress directly, so a dungeon without progress throws KeyNotFoundException.
    /// </summary>
    public int GetLastStage(int dungeonId)
    {
        return levelProgress[dungeonId];
    }

    public bool IsStageUnlocked(int dungeonId, int stageId)
    {
        // IsDungeonUnlocked is tested first, and && short-circuits, so the indexer only sees keys
        // that exist.
        if (IsDungeonUnlocked(dungeonId) && levelProgress[dungeonId] >= stageId)
        {
            return true;
        }
        return false;
    }

    public bool IsDungeonUnlocked(int dungeonId)
    {
        return levelProgress.ContainsKey(dungeonId);
    }
    /// <summary>
    /// Builds one character per dungeon, in id order 1..total: '1' when the dungeon has no
    /// unlockPrice or a price of "0", otherwise '0'. Example: prices none, "0" and "500" give
    /// "110". The result is stored under the shared "DungeonUnlock" key, which carries no hero
    /// prefix.
    /// </summary>
    public void ResetDungeonLock()
    {
        int totalDungeon = Manager.DungeonConfig.GetTotalDungeons();
        string newUnLockDungeon = string.Empty;
        for (int i =0; i < totalDungeon; i++)
        {
            Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(i + 1);
            if (dungeonDef.AttributeMap["unlockPrice"] != null)
            {
                if (dungeonDef.GetAttributeValue("unlockPrice") == "0")
                {
                    newUnLockDungeon += "1";
                }
                else
                {
                    newUnLockDungeon += "0";
                }
            }
            else {
                newUnLockDungeon += "1";
            }
        }
        Debug.Log("UnLockDungeon AddKeyPairConfig - " + newUnLockDungeon);
        userProfileMgr.AddKeyPairConfig("DungeonUnlock", newUnLockDungeon);

    }

    /// <summary>
    /// Re-reads everything from storage, so unsaved in-memory changes are replaced.
    /// </summary>
    public void ReloadUserProfile()
    {
        LoadUserProfile();
    }
    /// <summary>
    /// Defaults for a new profile, also used as the first step of LoadUserProfile. slotItemKey,
    /// newDungeon, summonLimit, the hero keys and playMode are left as they are; LoadUserProfile
    /// assigns the ones it needs later.
    /// </summary>
    public void ResetUserProfile()
    {
        heroLevel = 1;

        selectedSP = new List<String>();
        spLevel = new Dictionary<String, ObjectLevelDefinition>();
        allSupportLevel = new Dictionary<String, ObjectLevelDefinition>();
        spSlot = 1;
        spSlotLimit = 2;

        selectedAutoHero = new List<String>();
        allAutoHeroLevel = new Dictionary<String, ObjectLevelDefinition>();

        autoHeroSlot = 0;
        selectedArmy = new List<String>();
        selectedSummonArmy = new List<String>();
        allArmyLevel = new Dictionary<String, ObjectLevelDefinition>();

        activatedItem = new List<String>();
        beforeGameItemQty = new Dictionary<string, int>();
        inGameItemQty = new Dictionary<string, int>();

        mpLevel = 0;

        coins = 0;
        gems = 0;

        levelProgress.Clear();
        // After a reset, dungeon 1 is always unlocked at stage 1 and selected.
        levelProgress.Add(1, 1);
        currentLevel[MAP_INDEX] = 1;
        currentLevel[STAGE_INDEX] = 1;

        bounsStages.Clear();
        bonusStageLastPlayedTime.Clear();

        unlockNoteLevel = 0;
        unlockNoteDungeon = 0;
        unlockNoteLevelInMap = 0;

        watchedOpening = false;
        passedTutorial = false;
    }
    /// <summary>
    /// For load data from Unity player profile
    /// </summary>
    public void LoadUserProfile()
    {
        Debug.Log("Start load "+  heroKey+" profile");
        // Every field is reset first, so any key missing from storage keeps its reset default,
        // such as heroLevel 1 or coins 0. This also makes ReloadUserProfile discard unsaved
        // changes. The same object can be reloaded for another hero (UserProfileManager switches
        // the selected profile in place).
        ResetUserProfile();
        ingameHeroKey = heroKey;
        // The hero's own level is stored under "<hero>_<hero>".
        String tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + heroKey);
        heroLevel = tmp == null ? heroLevel : int.Parse(tmp);

        #region load sp
        selectedSP = userProfileMgr.GetListConfig(heroKey + "_SelectedSP");
        spLevel = new Dictionary<String, ObjectLevelDefinition>();

        // ingameHeroKey equals heroKey at this point. A skill with no stored level defaults to
        // level 1, while units loaded through LoadUnitLevel default to -1.
        List<Definition> spList = Manager.SpConfig.GetHeroSPList(ingameHeroKey);
        for (int i = 0; i < spList.Count; i++)
        {
            tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + spList[i].Key);
            int level = tmp == null ? 1 : int.Parse(tmp);
            ObjectLevelDefinition def = Manager.SpConfig.GetSpecificLevel(spList[i].Key, level);
            spLevel.Add(spList[i].Key, def);
        }
        #endregion

        #region load Sample Units All Level
        List<Definition> list = Manager.GameConfig.SupportList.ArrayToList<Definition>();
        // The support entries go into the allSupportLevel dictionary that ResetUserProfile
        // created, so this Add throws only if the configuration repeats a key.
        Dictionary<string, ObjectLevelDefinition> SampleUnitsAllLevel = LoadUnitLevel(Manager.GameConfig, list);

        foreach (KeyValuePair<string, ObjectLevelDefinition> item in SampleUnitsAllLevel)
        {
            allSupportLevel.Add(item.Key, item.Value);
        }

        // Requires support entries named "SPSlotLimit", "summonSlotLimit" and "mpGeneratorLevel";
        // a missing entry throws, and the "size" attribute and LevelNum must parse as integers.
        spSlotLimit = int.Parse(allSupportLevel["SPSlotLimit"].GetAttributeValue("size"));
        summonLimit = int.Parse(allSupportLevel["summonSlotLimit"].GetAttributeValue("size"));
        mpLevel = int.Parse(allSupportLevel["mpGeneratorLevel"].LevelNum);
        #endregion

        #region load AutoHeroes All Level
        selectedAutoHero = userProfileMgr.GetListConfig(heroKey + "_AutoHeroSummonList");

        List<Definition> tempList = Manager.ArmyUnitConfig.GetAutoHeroList().ArrayToList<Definition>();
        this.allAutoHeroLevel = LoadUnitLevel(Manager.ArmyUnitConfig, tempList);
        // Takes the last character of heroKey as a one-based hero number. A key ending in "3"
        // gives 2 and removes "B03". A number outside 0..2 removes nothing, and a non-digit last
        // character makes int.Parse throw.
        int currentHeroNumber = int.Parse(heroKey.Substring(heroKey.Length - 1)) - 1;
        for (int i = 0; i < SUMMON_HERO_KEY.Length; i++)
        {
            if (i == currentHeroNumber)
            {
                allAutoHeroLevel.Remove(SUMMON_HERO_KEY[i]);
            }
        }
        #endregion
        #region load Unit All Level
        selectedArmy = userProfileMgr.GetListConfig(heroKey + "_ArmySummonList");
        selectedSummonArmy = userProfileMgr.GetListConfig(heroKey + "_SummonList");

        allArmyLevel = new Dictionary<string, ObjectLevelDefinition>();


        List<Definition> ArmyList = Manager.ArmyUnitConfig.GetSummonableUnitList().ArrayToList<Definition>();
        // Replaces the dictionary just created with LoadUnitLevel's result. Environment units are
        // merged in afterwards, so a key present in both lists throws on Add.
        allArmyLevel = LoadUnitLevel(Manager.ArmyUnitConfig, ArmyList);

        List<Definition> envList = Manager.EnvUnitConfig.EnvUnitList.ArrayToList<Definition>();
        Dictionary<string, ObjectLevelDefinition> tempEnv = LoadUnitLevel(Manager.EnvUnitConfig, envList);
        foreach (KeyValuePair<string, ObjectLevelDefinition> item in tempEnv)
        {
            allArmyLevel.Add(item.Key, item.Value);
        }

        #endregion

        #region load back item
        activatedItem = userProfileMgr.GetListConfig(heroKey + "_UsedItem");
        slotItemKey = new Dictionary<int, List<string>>();
        for (int i = 0; i < 2; i++)
        {
            // Exactly two slot lists are read, under "<hero>_0_SlotItem" and "<hero>_1_SlotItem".
            slotItemKey.Add(i, userProfileMgr.GetListConfig(heroKey + "_" + i + "_SlotItem"));
        }


        // Quantities are loaded for every PVE, PVP and shared in-game item, defaulting to 0; an
        // item key repeated across these lists makes Add throw.
        List<Definition> gameItemList = Manager.ItemConfig.GetPVEInGameItemList().ArrayToList<Definition>();
        gameItemList.AddRange(Manager.ItemConfig.GetPVPInGameItemList().ArrayToList<Definition>());
        gameItemList.AddRange(Manager.ItemConfig.GetSharedInGameItemList().ArrayToList<Definition>());
        for (int i = 0; i < gameItemList.Count; i++)
        {
            tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + gameItemList[i].Key + "_ItemQty");
            int qty = tmp == null ? 0 : int.Parse(tmp);
            inGameItemQty.Add(gameItemList[i].Key, qty);
        }

        // Only items named in the "_BeforeItem" list get a before-game quantity. They use the same
        // "<hero>_<item>_ItemQty" key as in-game items, so an item in both shares one stored
        // number.
        List<String> beforeGameItemList = userProfileMgr.GetListConfig(heroKey + "_BeforeItem");
        for (int i = 0; i < beforeGameItemList.Count; i++)
        {
            tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + beforeGameItemList[i] + "_ItemQty");
            int qty = tmp == null ? 0 : int.Parse(tmp);
            beforeGameItemQty.Add(beforeGameItemList[i], qty);
        }
        #endregion
        // The format is "d1,s1,d2,s2,...". Example: "1,10,2,3" gives {1:10, 2:3} and selects
        // dungeon 2 stage 3. A string with an odd number of parts is ignored entirely. Non-numeric
        // or non-positive pairs are skipped. The pair with the highest dungeon becomes current,
        // and on a tie the later pair wins because of >=.
        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_LevelProgress");
        if (tmp == null)
        {
            Debug.Log("KEY_LEVEL_PROGRESS null");
            levelProgress.Clear();
            levelProgress.Add(1, 1);
            currentLevel[MAP_INDEX] = 1;
            currentLevel[STAGE_INDEX] = 1;
        }
        else
        {
            int current_dun = 1;
            int current_stage = 1;
            String[] level_progress = tmp.Split(delimiter);
            if (level_progress.Length % 2 == 0)
            {
                for (int i = 0; i < level_progress.Length; i += 2)
                {
                    int dun_key;
                    int stage_key;
                    if (int.TryParse(level_progress[i], out dun_key)
                        && int.TryParse(level_progress[i + 1], out stage_key)
                        && dun_key > 0 && stage_key > 0)
                    {
                        if (dun_key >= current_dun)
                        {
                            current_dun = dun_key;
                            current_stage = stage_key;
                        }
                        // Entries overwrite the {1:1} left by ResetUserProfile, so a stored string
                        // without dungeon 1 still leaves dungeon 1 unlocked at stage 1.
                        if (!levelProgress.ContainsKey(dun_key))
                        {
                            levelProgress.Add(dun_key, stage_key);
                        }
                        else
                        {
                            levelProgress[dun_key] = stage_key;
                        }
                    }
                }
            }

            if (levelProgress.Count > 0)
            {
                currentLevel[MAP_INDEX] = current_dun;
                currentLevel[STAGE_INDEX] = current_stage;
            }
            else
            {
                levelProgress.Add(1, 1);
                currentLevel[MAP_INDEX] = 1;
                currentLevel[STAGE_INDEX] = 1;
            }
        }


        // Each stored bonus stage is parsed with int.Parse, so a non-numeric entry throws.
        List<String> bounsStageListFromUserProfile = Manager.UserProfileManager.GetListConfig(heroKey + "_BounsStages");
        for (int i = 0; i < bounsStageListFromUserProfile.Count; i++)
        {
            bounsStages.Add(int.Parse(bounsStageListFromUserProfile[i]));
        }

        String bounsStageLkKeyLow;
        String bounsStageLkKeyHigh;
        //初始化所有ExtraStage的時間
        List<KeyValuePair<int, KeyValuePair<Definition, String>>> extraStageList = Manager.DungeonConfig.ExtraStages;
        // PlayerPrefs.SetInt holds 32 bits, so each time's 64-bit Ticks is kept as a low and a
        // high int, under keys numbered from 1 to match CurrentStage. A missing pair is written
        // from default(DateTime), which has 0 ticks, so later loads find it.
        for (int i = 0; i < extraStageList.Count; i++)
        {
            bounsStageLkKeyLow = heroKey + "_" + (i + 1) + "_BonusStageLastPlayedTimeLow";
            bounsStageLkKeyHigh = heroKey + "_" + (i + 1) + "_BonusStageLastPlayedTimeHigh";
            int lowBits;
            int highBits;
            if (PlayerPrefs.HasKey(bounsStageLkKeyLow) && PlayerPrefs.HasKey(bounsStageLkKeyHigh))
            {
                lowBits = PlayerPrefs.GetInt(bounsStageLkKeyLow);
                highBits = PlayerPrefs.GetInt(bounsStageLkKeyHigh);
            }
            else
            {
                DateTime tmpTime = new DateTime();
                int[] bits = LongToDoubleInt(tmpTime.Ticks);

                lowBits = bits[0];
                highBits = bits[1];

                PlayerPrefs.SetInt(bounsStageLkKeyLow, lowBits);
                PlayerPrefs.SetInt(bounsStageLkKeyHigh, highBits);
            }
            bonusStageLastPlayedTime.Add(new DateTime(DoubleIntToLong(lowBits, highBits)));
        }

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_NewDungeon");
        // Assigned to the field directly, bypassing the setter, so loading writes nothing back.
        newDungeon = tmp == null ? 0 : int.Parse(tmp);

        //common
        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_CoinTotal");
        coins = tmp == null ? coins : int.Parse(tmp);

        // Gems use the unprefixed "GemTotal" key and are shared by all heroes, while coins are
        // stored per hero.
        tmp = userProfileMgr.GetKeyPairConfig("GemTotal");
        gems = tmp == null ? gems : int.Parse(tmp);

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationLevel");
        unlockNoteLevel = tmp == null ? unlockNoteLevel : int.Parse(tmp);

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotificationDungeon");
        unlockNoteDungeon = tmp == null ? unlockNoteDungeon : int.Parse(tmp);

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_UnlockNotiLevelMap");
        unlockNoteLevelInMap = tmp == null ? unlockNoteLevelInMap : int.Parse(tmp);

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_WatchedOpening");
        // Only the exact string "1" counts as true; anything else, including a missing key, is
        // false.
        watchedOpening = ((tmp != null) && (tmp == "1"));

        tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_PassedTutorial");
        passedTutorial = ((tmp != null) && (tmp == "1"));

        Debug.Log("Completely load "+  heroKey+" profile");
    }
    /// <summary>
    /// Load PresetLevel User Profile
    /// 
    /// Options:
    /// Hero
    /// Skill
    /// Army
    /// Item
    /// 
    /// </summary>
    public void LoadPresetUserProfile(int dungeon, int stage)
    {
        Debug.Log("Start load Preset profile " + dungeon + ":" + stage);

        LevelDefinition level = Manager.LevelConfig.GetLevel(dungeon, stage);
        Preset type;
        #region Hero
        if (level.PresetType.TryGetValue("hero", out type))
        {
            if (type == Preset.Config)
            {
                // The first listed hero with a level above 0 becomes the in-game hero.
                foreach (KeyValuePair<string, string> item in level.PresetHero)
                {
                    if (int.Parse(item.Value) > 0)
                    {
                        ingameHeroKey = item.Key;
                        heroLevel = int.Parse(item.Value);
                        break;
                    }
                }
            }
            else if (type == Preset.RandomSelect)
            {
                List<string> list = new List<string>();
                foreach (String item in level.PresetHero.Keys)
                {
                    list.Add(item);
                }

                // Random.Range with int arguments excludes the maximum, so any index can be
                // chosen; PresetHero needs at least one entry.
                ingameHeroKey = list[UnityEngine.Random.Range(0, list.Count)];
                heroLevel = int.Parse(level.PresetHero[ingameHeroKey]);
                ObjectLevelDefinition def = Manager.ArmyUnitConfig.GetSpecificLevel(ingameHeroKey, heroLevel);
                allArmyLevel[ingameHeroKey] = def;


            }
        }

        #endregion
        #region Skill
        // Resolved after the hero section, so skills follow a preset hero. Only this hero's skills
        // that appear in PresetSkill are selected, in spList order.
        List<Definition> spList = Manager.SpConfig.GetHeroSPList(ingameHeroKey);
        if (level.PresetType.TryGetValue("skill", out type))
        {
            if (type == Preset.Config)
            {

                this.selectedSP.Clear();
                this.spLevel.Clear();

                foreach (Definition item in spList)
                {
                    if (level.PresetSkill.ContainsKey(item.Key))
                    {
                        ObjectLevelDefinition def = Manager.SpConfig.GetSpecificLevel(item.Key, int.Parse(level.PresetSkill[item.Key]));
                        selectedSP.Add(item.Key);
                        spLevel.Add(item.Key, def);
                    }
                }
            }
        }
        #endregion
        #region Army
        if (level.PresetType.TryGetValue("army", out type))
        {
            if (type == Preset.Config)
            {
                this.selectedSummonArmy.Clear();

                //Auto hero
                this.selectedAutoHero.Clear();
                List<Definition> autoheroList = Manager.ArmyUnitConfig.GetAutoHeroList().ArrayToList<Definition>();
                foreach (Definition item in autoheroList)
                {
                    // Skips an auto hero whose last character matches the in-game hero's last
                    // character, the same rule that removes a SUMMON_HERO_KEY entry during
                    // loading.
                    if (level.PresetArmy.ContainsKey(item.Key)
                        && !item.Key.Substring(item.Key.Length - 1).Equals(ingameHeroKey.Substring(ingameHeroKey.Length - 1)))
                    {
                        ObjectLevelDefinition def = Manager.ArmyUnitConfig.GetSpecificLevel(item.Key, int.Parse(level.PresetArmy[item.Key]));
                        selectedAutoHero.Add(item.Key);
                        allAutoHeroLevel[item.Key] = def;
                        selectedSummonArmy.Add(item.Key);
                    }
                }
                // Pads the auto-hero part to at least two entries. Example: one auto hero and
                // three units give [auto, Lock, u1, u2, u3, Lock].
                while (selectedSummonArmy.Count < 2)
                {
                    SelectedSummonArmy.Add("Lock");
                }

                this.selectedArmy.Clear();
                //Normal Unit
                List<Definition> unitList = Manager.ArmyUnitConfig.GetSummonableUnitList().ArrayToList<Definition>();
                int unitcount = 0;
                foreach (Definition item in unitList)
                {
                    if (level.PresetArmy.ContainsKey(item.Key))
                    {
                        ObjectLevelDefinition def = Manager.ArmyUnitConfig.GetSpecificLevel(item.Key, int.Parse(level.PresetArmy[item.Key]));
                        selectedArmy.Add(item.Key);
                        selectedSummonArmy.Add(item.Key);
                        this.allArmyLevel[item.Key] = def;
                        unitcount++;
                    }
                }


                // Pads the normal-unit part to four entries; with more than four units, nothing is
                // added.
                for (int i = 0; i < 4 - unitcount; i++)
                {
                    selectedSummonArmy.Add("Lock");
                }
            }
        }
        #endregion
        #region envUnit
        if (level.PresetType.TryGetValue("envUnit", out type))
        {

            List<Definition> envList = Manager.EnvUnitConfig.EnvUnitList.ArrayToList<Definition>();
            // Under Config, an environment unit not listed in PresetArmy is set to level -1.
            if (type == Preset.Config)
            {
                foreach (Definition item in envList)
                {
                    if (level.PresetArmy.ContainsKey(item.Key))
                    {
                        ObjectLevelDefinition def = Manager.EnvUnitConfig.GetSpecificLevel(item.Key, int.Parse(level.PresetArmy[item.Key]));
                        allArmyLevel[item.Key] = def;

                    }
                    else
                    {
                        ObjectLevelDefinition def = Manager.EnvUnitConfig.GetSpecificLevel(item.Key, -1);
                        allArmyLevel[item.Key] = def;
                    }
                }
            }
            // The base unit's level is overridden whenever an envUnit preset exists, whatever its
            // type.
            if (level.PresetArmy.ContainsKey(Manager.EnvUnitConfig.BaseDef.Key))
            {

                ObjectLevelDefinition def = Manager.EnvUnitConfig.GetSpecificLevel(Manager.EnvUnitConfig.BaseDef.Key, int.Parse(level.PresetArmy[Manager.EnvUnitConfig.BaseDef.Key]));
                allArmyLevel[Manager.EnvUnitConfig.BaseDef.Key] = def;

            }
        }
        #endregion
        #region item

        // The used-item list is re-read from storage before the item preset, so earlier in-memory
        // changes to it are dropped.
        this.activatedItem = userProfileMgr.GetListConfig(heroKey + "_UsedItem");
        if (level.PresetType.TryGetValue("item", out type))
        {

            List<Definition> itemList = Manager.ItemConfig.BeforeItemList.ArrayToList<Definition>();
            if (type == Preset.Config)
            {
                this.activatedItem.Clear();
                foreach (KeyValuePair<string, string> item in level.PresetItem)
                {
                    this.activatedItem.Add(item.Key);
                }
            }
            else if (type == Preset.RandomSelect)
            {
                this.activatedItem.Clear();
                List<string> list = new List<string>();
                foreach (String item in level.PresetItem.Keys)
                {
                    list.Add(item);
                }
                int randomIndex = UnityEngine.Random.Range(0, list.Count);
                this.activatedItem.Add(list[randomIndex]);
            }
        }
        #endregion
        #region Setting


        String totalGenLevel;
        // The preset MP level N selects LevelArray[N - 1], so "3" picks index 2; the local named
        // mpLevel is the definition, and this.mpLevel is the field.
        if (level.PresetSetting.TryGetValue("mpLevel", out totalGenLevel))
        {
            Definition mpLevel = Manager.GameConfig.GetDefinitionByInternalKey("mpGeneratorLevel");
            this.mpLevel = int.Parse(totalGenLevel);
            this.allSupportLevel["mpGeneratorLevel"] = (ObjectLevelDefinition)mpLevel.LevelArray[int.Parse(totalGenLevel) - 1];
        }
        #endregion
        Debug.Log("Completely preset  ");
    }

    /// <summary>
    /// Performs LoadUnitLevel's lookup for a single key, reading storage rather than the in-memory
    /// dictionaries; it uses -1 when nothing is stored.
    /// </summary>
    public ObjectLevelDefinition GetCurrectLevel(Configuration config, String key)
    {
        String tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + key);
        int level = tmp == null ? -1 : int.Parse(tmp);
        ObjectLevelDefinition def = config.GetSpecificLevel(key, level);
        return def;
    }
    /// <summary>
    /// Save the user profile to Unity player profile
    /// </summary>
    public void SaveUserProfile()
    {
        Debug.Log("Start save "+ heroKey+ " profile");
        userProfileMgr.AddKeyPairConfig(heroKey+ "_" + heroKey, heroLevel.ToString());

        userProfileMgr.ResetListConfig(heroKey + "_SelectedSP");
        List<String> selectedSPList = selectedSP;
        for (int i = 0; i < selectedSPList.Count; i++)
        {
            userProfileMgr.AddListConfig(heroKey + "_SelectedSP", selectedSPList[i]);
        }
        foreach (KeyValuePair<string, ObjectLevelDefinition> item in spLevel)
        {
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key, item.Value.LevelNum);
        }

        foreach (KeyValuePair<string, ObjectLevelDefinition> item in allAutoHeroLevel)
        {
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key, item.Value.LevelNum);
        }

        SaveSelectedArmy();

        foreach (KeyValuePair<string, ObjectLevelDefinition> item in allArmyLevel)
        {
            // Army and support levels are written as key-pairs under the same "<hero>_<key>" key
            // that LoadUnitLevel reads with GetKeyPairConfig.
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key, item.Value.LevelNum.ToString());
        }

        SaveUsedItem();
        SaveBeforeGameItemQty();
        SaveSlotItemKey();
        SaveInGameQty();

        foreach (KeyValuePair<string, ObjectLevelDefinition> item in allSupportLevel)
        {
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key, item.Value.LevelNum.ToString());
        }

        SaveLevelProgress();
        //Common
        userProfileMgr.AddKeyPairConfig(heroKey + "_" + "CoinTotal", coins.ToString());
        userProfileMgr.AddKeyPairConfig("GemTotal", gems.ToString());

        userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationLevel", unlockNoteLevel.ToString());
        userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotificationDungeon", unlockNoteDungeon.ToString());
        userProfileMgr.AddKeyPairConfig(heroKey + "_UnlockNotiLevelMap", unlockNoteLevelInMap.ToString());

        userProfileMgr.AddKeyPairConfig(heroKey + "_WatchedOpening", watchedOpening ? "1" : "0");
        userProfileMgr.AddKeyPairConfig(heroKey + "_PassedTutorial", passedTutorial ? "1" : "0");
        Debug.Log("Finish save "+ heroKey + " profile");
    }
    /// <summary>
    /// Update the Level Progress to Unity player profile
    /// </summary>
    public void SaveLevelProgress()
    {
        // Writes the pairs in dictionary enumeration order; {1:10, 2:3} becomes "1,10,2,3", which
        // LoadUserProfile parses back. An empty map writes nothing, so the stored value remains.
        if (levelProgress.Count > 0)
        {
            List<String> list = new List<String>();
            foreach (int key in levelProgress.Keys)
            {
                list.Add(key.ToString());
                list.Add(levelProgress[key].ToString());
            }

            userProfileMgr.AddKeyPairConfig(heroKey + "_LevelProgress", String.Join(delimiter.ToString(), list.ToArray()));
        }
    }
    /// <summary>
    /// Update the Bouns Stage to Unity player profile
    /// </summary>
    public void SaveBounsStage()
    {
        // Passes each recorded bonus stage, as a string, to the hero's "_BounsStages" list, which
        // LoadUserProfile parses back with int.Parse.
        for (int i = 0; i < bounsStages.Count; i++)
        {
            userProfileMgr.AddListConfig(heroKey + "_BounsStages", bounsStages[i].ToString());
        }
    }

    /// <summary>
    /// Stamps the current local time for the selected bonus stage. CurrentStage must be between 1
    /// and the number of extra stages, or the list index throws.
    /// </summary>
    public void SaveBounsStageLastPlayedTime()
    {
        DateTime now = DateTime.Now;
        bonusStageLastPlayedTime[CurrentStage - 1] = now;
        int[] nowBits = LongToDoubleInt(now.Ticks);
        PlayerPrefs.SetInt(heroKey + "_" + CurrentStage + "_BonusStageLastPlayedTimeLow", nowBits[0]);
        PlayerPrefs.SetInt(heroKey + "_" + CurrentStage + "_BonusStageLastPlayedTimeHigh", nowBits[1]);
    }

    /// <summary>
    /// Returns false and writes nothing when more skills are selected than spSlotLimit allows;
    /// exactly at the limit is accepted. Example: limit 2 with 3 selected fails.
    /// </summary>
    public bool SaveSelectedSP()
    {
        UserProfileManager userProfileMgr = Manager.UserProfileManager;
        if (this.spSlotLimit < selectedSP.Count)
        {
            Debug.Log("selected sp > slot limit");
            return false;
        }


        userProfileMgr.ResetListConfig(heroKey + "_SelectedSP");
        for (int i = 0; i < selectedSP.Count; i++)
        {
            userProfileMgr.AddListConfig(heroKey + "_SelectedSP", selectedSP[i]);
        }
        return true;
    }

    /// <summary>
    /// Rebuilds three lists. "_SummonList" holds one entry per auto hero (its key, or "Lock" when
    /// its LevelNum is "-1"), then exactly four army entries padded with "Lock". Example: B01 at
    /// -1, B03 at level 2 and selectedArmy [u1] give [Lock, B03, u1, Lock, Lock, Lock]. Armies
    /// beyond four are not stored.
    /// </summary>
    public bool SaveSelectedArmy()
    {
        UserProfileManager userProfileMgr = Manager.UserProfileManager;
        if (this.summonLimit < selectedArmy.Count)
        {
            Debug.Log("selected army > summonLimit");
            return false;
        }
        userProfileMgr.ResetListConfig(heroKey + "_SummonList");
        userProfileMgr.ResetListConfig(heroKey + "_AutoHeroSummonList");
        userProfileMgr.ResetListConfig(heroKey + "_ArmySummonList");

        foreach (KeyValuePair<string, ObjectLevelDefinition> item in allAutoHeroLevel)
        {
            if (item.Value.LevelNum != "-1")
            {
                userProfileMgr.AddListConfig(heroKey + "_AutoHeroSummonList", item.Key);
                userProfileMgr.AddListConfig(heroKey + "_SummonList", item.Key);
            }
            else
            {
                userProfileMgr.AddListConfig(heroKey + "_SummonList", "Lock");
            }
        }
        for (int i = 0; i < 4; i++)
        {
            if (i < selectedArmy.Count)
            {
                userProfileMgr.AddListConfig(heroKey + "_ArmySummonList", selectedArmy[i]);
                userProfileMgr.AddListConfig(heroKey + "_SummonList", selectedArmy[i]);

            }
            else
            {
                userProfileMgr.AddListConfig(heroKey + "_SummonList", "Lock");
            }
        }
        // Re-reads the summon list from storage so that selectedSummonArmy matches what was just
        // written.
        this.selectedSummonArmy = userProfileMgr.GetListConfig(heroKey + "_SummonList");

        return true;
    }

    public void SaveSlotItemKey()
    {
        for (int i = 0; i < 2; i++)
        {
            userProfileMgr.ResetListConfig(heroKey + "_" + i + "_SlotItem");
        }

        // Reads slotItemKey by index 0..Count-1, so its keys must be consecutive from 0.
        for (int i = 0; i < slotItemKey.Count; i++)
        {
            for (int j = 0; j < slotItemKey[i].Count; j++)
            {
                userProfileMgr.AddListConfig(heroKey + "_" + i + "_SlotItem", slotItemKey[i][j]);
            }
        }
    }

    /// <summary>
    /// Every quantity is written, including zeros.
    /// </summary>
    public void SaveInGameQty()
    {
        foreach (KeyValuePair<string, int> item in inGameItemQty)
        {
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key + "_ItemQty", item.Value.ToString());
        }

    }

    public void SaveUsedItem()
    {
        userProfileMgr.ResetListConfig(heroKey + "_UsedItem");
        for (int i = 0; i < activatedItem.Count; i++)
        {
            userProfileMgr.AddListConfig(heroKey + "_UsedItem", activatedItem[i]);
        }

    }

    public void SaveBeforeGameItemQty()
    {
        foreach (KeyValuePair<string, int> item in beforeGameItemQty)
        {
            userProfileMgr.AddKeyPairConfig(heroKey + "_" + item.Key + "_ItemQty", item.Value.ToString());
        }

    }
    /// <summary>
    /// Saves only the two currencies, using the same keys as SaveUserProfile.
    /// </summary>
    public void SaveCoinsGem()
    {
        userProfileMgr.AddKeyPairConfig(heroKey + "_" + "CoinTotal", coins.ToString());
        userProfileMgr.AddKeyPairConfig("GemTotal", gems.ToString());
    }

    /// <summary>
    /// Reads each key's stored level, using -1 when it is missing, and resolves it through
    /// config.GetSpecificLevel. SaveSelectedArmy treats a resulting LevelNum of "-1" as locked. A
    /// key repeated in keyList makes Add throw.
    /// </summary>
    private Dictionary<String, ObjectLevelDefinition> LoadUnitLevel(Configuration config, List<Definition> keyList)
    {
        Dictionary<String, ObjectLevelDefinition> allLevel = new Dictionary<String, ObjectLevelDefinition>();
        for (int i = 0; i < keyList.Count; i++)
        {
            String tmp = userProfileMgr.GetKeyPairConfig(heroKey + "_" + keyList[i].Key);
            int level = tmp == null ? -1 : int.Parse(tmp);
            ObjectLevelDefinition def = config.GetSpecificLevel(keyList[i].Key, level);
            allLevel.Add(keyList[i].Key, def);
        }
        return allLevel;
    }


    /// <summary>
    /// The cast keeps the bottom 32 bits, and the shift keeps the top 32; 0x100000005 gives low 5
    /// and high 1. DoubleIntToLong reverses this.
    /// </summary>
    private int[] LongToDoubleInt(long value)
    {
        int low = (int)value;
        int high = (int)(value >> 32);
        return new int[] { low, high };
    }
    /// <summary>
    /// Inverse of LongToDoubleInt. The low half is cast to UInt32 before the OR, so a negative low
    /// int is not sign-extended over the high 32 bits. Example: low = -1, high = 0 gives 4294967295,
    /// not -1.
    /// </summary>
    private Int64 DoubleIntToLong(int low, int high)
    {
        Int64 value = high;
        value <<= 32;
        value |= ((UInt32)low);
        return value;
    }
}
