/*
 * Drives the map screen where the player picks a dungeon and stage, or a bonus stage, and leaves
 * for the upgrade menu or a game. Awake caches the configs and profile and calls Init, which reads
 * the furthest dungeon and stage reached, runs the free auto-unlocks, colors the dungeon buttons
 * and starts the delayed popup chain. Start then builds stage buttons for every dungeon, builds
 * the bonus stage buttons with their cooldown loop, and scrolls the list near the reached stage.
 * Button handlers write CurrentDungeon, CurrentStage and GameMode into the shared profile before
 * asking the scene manager to move on. The popup chain shows at most one of an EP unlock, bonus
 * stage or rating message, and the rating path can fall through to a limited-time package offer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
public class MapPanel : MonoBehaviour
{
    private UserProfileManager userProfileMgr;
    private UserProfile userProfile;
    private DungeonConfiguration config;
    private Definition def;
	/// <summary>
	/// Furthest dungeon reached, from the profile in Init; it drives the arrow, the new label, the
	/// unlock message and bonus stage unlocking.
	/// </summary>
	private int lastDungeon;
	/// <summary>
	/// Furthest stage within lastDungeon, held to at most 20 in Init.
	/// </summary>
	private int lastStage;
    /// <summary>
    /// Dungeon whose stages were built last; ShowAllMapPopup and ShowMapPopup overwrite it.
    /// </summary>
    private int currentDungeon;
    private int totalLevel;
    private bool showLevels = false;
    /// <summary>
    /// Level picked in the debug grid of OnGUI2; -1 hides its confirm label there.
    /// </summary>
    private int lastTouchLevel;
    private bool comingSoon = false;
    /// <summary>
    /// Set by ShowBounsStage when a bonus stage's parent stage equals the stage level just reached;
    /// read by DisplayUnlockGiftStagePopup.
    /// </summary>
    private bool newBounsStage = false;

	[SerializeField]
	private GameObject backButton;
	
	[SerializeField]
	private GameObject continueButton;
	
	[SerializeField]
	private GameObject rewardButton;
    
    [SerializeField]
    private GameObject[] mapButtons;

    [SerializeField]
    private GameObject popup;
    
    [SerializeField]
    private GameObject stageButtonPrefab;
    
    [SerializeField]
	private Transform stageButtonParent;

    [SerializeField]
    private GameObject bonusStageButtonPrefab;

    [SerializeField]
    private Transform bonusStageButtonParent;
    
    [SerializeField]
    private UILabel stageName;

    [SerializeField]
    private Transform stageArrow;    

    [SerializeField]
    private Transform newLabel;

    [SerializeField]
    private PVPAlert pvpAlert;

    [SerializeField]
    private UISprite pvpArrow;

    [SerializeField]
    private GameObject lobbyButton;

    /// <summary>
    /// Maps each unlocked stage button to "dungeon,stage" with a zero-based stage;
    /// HandleStageButtonClick parses it back, so locked buttons are left out.
    /// </summary>
    private Dictionary<GameObject, string> stageButtons; 
    /// <summary>
    /// Bonus stage buttons in creation order; HandleBonusStageButtonClick and
    /// UpdateBonusStageCooldown use the list index i as bonus stage i + 1.
    /// </summary>
    private List<Transform> bonusStageButtons;

    /// <summary>
    /// Random.Range(0, 1) above this skips the offer, so a roll of 0.7 or less lets
    /// ShowSpecialPackagePopup go on.
    /// </summary>
    private float SHOW_SPECIAL_OFFER_RATE = 0.7f;
    /// <summary>
    /// Key of the package offered in the open offer popup; cleared after a purchase is started.
    /// </summary>
    private string specialPackageKey = string.Empty;

    /// <summary>
    /// Runs Init before any Start, so the profile is corrected and the popup coroutine started
    /// before Start builds the buttons.
    /// </summary>
    private void Awake()
    {
        config = Manager.DungeonConfig;
        userProfileMgr = Manager.UserProfileManager;
        userProfile = userProfileMgr.GetSelectedProfile();  
        stageButtons = new Dictionary<GameObject, string>();
        bonusStageButtons = new List<Transform>();
        Init();
    }

    /// <summary>
    /// Builds all stage and bonus buttons, then scrolls the panel by 125 per row of five past the
    /// first. Stage level 12: (11 / 5) - 1 = 1 and 12 / 5 = 2 pass, so posY = Clamp(1, 1, 9) * 125
    /// = 125; levels under 11 or from 50 up leave the panel unmoved.
    /// </summary>
    private void Start()
    {
        RefreshRewardButton();
        ShowAllMapPopup();
        ShowBounsStage();

        int stageLevel = Manager.DungeonConfig.GetStageLevel(lastDungeon, lastStage);
        if(((stageLevel - 1) / 5 - 1 >= 1) && ((stageLevel/5) < 10))
        {
            float posY = Mathf.Clamp((stageLevel/5) - 1, 1, 9) * 125;
            popup.GetComponent<UIDraggablePanel>().MoveRelative(new Vector3(0, posY, 0));
        }
    }
	/// <summary>
	/// Escape closes the top popup if one is showing, otherwise acts like the back button.
	/// </summary>
	private void Update()
	{
        // Calls GetCookies only while no popup is showing and GetCredits returns false, and checks
        // again every frame.
        if(!Manager.PopupManager.IsShowing && !Manager.M3Wrapper.GetCredits())
        {
            Manager.M3Wrapper.GetCookies();
        }
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            PopupManager pm = Manager.PopupManager;
            if(pm.IsShowing)
            {
                pm.HideLastPopup();
            }
            else
            {
                Manager.SceneManager.OnClickBack();
            }
        }
	}
    
    /// <summary>
    /// Forces PVE mode, reads progress, runs auto-unlocks and sets up the dungeon buttons, then
    /// schedules the popups.
    /// </summary>
    private void Init()
    {
        userProfileMgr.GetSelectedProfile().GameMode = GamePlayMode.PVE;

        // A profile left on the bonus map, where bonus clicks call LoadPresetUserProfile on it, is
        // reloaded before progress is read.
        if(userProfile.CurrentDungeon == DungeonConfiguration.BONUS_MAP)
        {
            userProfileMgr.ReloadUserProfile();
        }

        currentDungeon = userProfile.CurrentStage;
        lastDungeon = userProfile.GetLastDungeon();
        lastStage = userProfile.GetLastStage(lastDungeon);
        AutoUnlockByStage();

        // MAX Level Prevent
        if(lastStage > 20)
            lastStage = 20;

        // The profile's current dungeon and stage are set to the furthest ones reached, so
        // Continue and the gift stage check start from there.
        userProfile.CurrentDungeon = lastDungeon;
        userProfile.CurrentStage = lastStage;

        // The arrow sits on lastDungeon's button only when that button exists in mapButtons (index
        // lastDungeon - 1).
        if(lastDungeon - 1 < mapButtons.Length)
        {
            stageArrow.localPosition = mapButtons[lastDungeon - 1].transform.localPosition;
        }

        int totalDungeon = Manager.DungeonConfig.GetTotalDungeons();
        // Stops at whichever is shorter, the button array or the configured dungeon count. Dungeon
        // numbers are 1-based, so button i is dungeon i + 1.
        for(int i = 0; i < mapButtons.Length && i < totalDungeon; ++i)
        {
            GameObject mapButton = mapButtons[i];
            if(mapButton != null)
            {
                if(userProfile.IsDungeonUnlocked(i + 1))
                {
                    UIImageButton imageButton = mapButton.GetComponent<UIImageButton>();
                    imageButton.target.color = Color.white;
                    mapButton.active = true;
                }
                else
                {
                    UIImageButton imageButton = mapButton.GetComponent<UIImageButton>();
                    if(userProfile.IsDungeonUnlocked(i))
                    {
                        imageButton.target.color = Color.grey;
                    }
                    else
                    {
                        imageButton.target.color = Color.black;
                    }
                    mapButton.active = false;
                }
            }
        }

        // Started by name so this StopCoroutine call can stop a chain already running before a new
        // one starts.
        StopCoroutine ("DisplayPopup");
        StartCoroutine ("DisplayPopup");
        // The new dungeon message runs only when the furthest dungeon differs from the one last
        // announced.
        if(lastDungeon != userProfile.UnlockNotificationDungeon)
            StartCoroutine(ShowNewDungeonMessage());
    }
    
    /// <summary>
    /// What opens for free at the furthest stage reached is unlocked and saved through
    /// UpgradeManager.AutoUnlock: auto heroes, army and environment units, skills and supports.
    /// </summary>
    private void AutoUnlockByStage()
    {
        UpgradeManager upgradeMgr = Manager.UpgradeManager;
        // Each key set is copied to a new list first, so the loop never walks a live dictionary
        // while AutoUnlock runs.
        foreach(string key in new List<string>(userProfile.AllAutoHeroLevel.Keys))
        {
            upgradeMgr.AutoUnlock(PurchaseType.AutoHero, Manager.ArmyUnitConfig, Manager.ArmyUnitConfig.GetDefinitionByInternalKey(key));
        }
        foreach(string key in new List<string>(userProfile.AllArmyLevel.Keys))
        {
            // A key ArmyUnitConfig knows as a unit is resolved there; any other key is looked up
            // in the environment unit config.
            Configuration unitConfig = Manager.ArmyUnitConfig.IsUnitKey(key) ? (Configuration)Manager.ArmyUnitConfig : Manager.EnvUnitConfig;
            upgradeMgr.AutoUnlock(PurchaseType.Unit, unitConfig, unitConfig.GetDefinitionByInternalKey(key));
        }
        foreach(string key in new List<string>(userProfile.SPLevel.Keys))
        {
            upgradeMgr.AutoUnlock(PurchaseType.SpecialSkill, Manager.SpConfig, Manager.SpConfig.GetDefinitionByInternalKey(key));
        }
        foreach(string key in new List<string>(userProfile.AllSupportLevel.Keys))
        {
            upgradeMgr.AutoUnlock(PurchaseType.Support, Manager.GameConfig, Manager.GameConfig.GetDefinitionByInternalKey(key));
        }
    }

    /// <summary>
    /// Checked again on pause and resume, so a daily reward that comes due while the app is in the
    /// background shows its button.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        RefreshRewardButton();
    }
    
    /// <summary>
    /// Shows the reward button and its scale and alpha tweens only while a daily reward is waiting.
    /// </summary>
    private void RefreshRewardButton()
    {
        bool hasReward = Manager.DailyRewardManager.HasDailyReward();
        rewardButton.SetActive(hasReward);

        TweenScale tweenScale = rewardButton.GetComponent<TweenScale>();
        if(tweenScale != null)
        {
            tweenScale.enabled = hasReward;
        }

        TweenAlpha tweenAlpha = rewardButton.GetComponentInChildren<TweenAlpha>();
        if(tweenAlpha != null)
        {
            tweenAlpha.enabled = hasReward;
        }
    }

    /// <summary>
    /// Subscribes the click handlers; OnDisable removes the same ones, so enable and disable must
    /// stay paired to avoid double calls.
    /// </summary>
    private void OnEnable()
    {
    	UIButtonEventDispatcher eventDispatcher;

		eventDispatcher = backButton.GetComponent<UIButtonEventDispatcher>();
		if(eventDispatcher != null)
		{
			eventDispatcher.ClickHandler += HandleBackButtonClick;
		}

		eventDispatcher = continueButton.GetComponent<UIButtonEventDispatcher>();
		if(eventDispatcher != null)
		{
			eventDispatcher.ClickHandler += HandleContinueButtonClick;
		}

		eventDispatcher = rewardButton.GetComponent<UIButtonEventDispatcher>();
		if(eventDispatcher != null)
		{
			eventDispatcher.ClickHandler += HandleRewardButtonClick;
		}

		// Null entries in mapButtons are skipped here and in Init and OnDisable.
		foreach(GameObject obj in mapButtons)
		{
            if(obj != null)
            {
                eventDispatcher = obj.GetComponent<UIButtonEventDispatcher>();
                if(eventDispatcher != null)
                {
                    eventDispatcher.ClickHandler += HandleMapButtonClick;
                }
            }
		}
	}
    
    /// <summary>
    /// Each object is null-checked before unsubscribing, since disabling can happen when the
    /// referenced objects are already destroyed.
    /// </summary>
    private void OnDisable()
    {
    	if(backButton != null)
		{
			UIButtonEventDispatcher eventDispatcher = backButton.GetComponent<UIButtonEventDispatcher>();
			if(eventDispatcher != null)
			{
				eventDispatcher.ClickHandler -= HandleBackButtonClick;
			}
		}
		
		if(continueButton != null)
		{
			UIButtonEventDispatcher eventDispatcher = continueButton.GetComponent<UIButtonEventDispatcher>();
			if(eventDispatcher != null)
			{
				eventDispatcher.ClickHandler -= HandleContinueButtonClick;
			}
		}

		if(rewardButton != null)
		{
			UIButtonEventDispatcher eventDispatcher = rewardButton.GetComponent<UIButtonEventDispatcher>();
			if(eventDispatcher != null)
			{
				eventDispatcher.ClickHandler -= HandleRewardButtonClick;
			}
		}

		foreach(GameObject obj in mapButtons)
		{
            if(obj != null)
            {
                UIButtonEventDispatcher eventDispatcher = obj.GetComponent<UIButtonEventDispatcher>();
                if(eventDispatcher != null)
                {
                    eventDispatcher.ClickHandler -= HandleMapButtonClick;
                }
            }
		}
    }
    
    private void HandleBackButtonClick(GameObject sender)
    {
    	Manager.SceneManager.OnClickBack();
    }
    
    /// <summary>
    /// Sets PVE mode and opens the upgrade menu for the dungeon and stage Init placed in the
    /// profile.
    /// </summary>
    private void HandleContinueButtonClick(GameObject sender)
    {
        userProfile.GameMode = GamePlayMode.PVE;
    	Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
    }
    
    /// <summary>
    /// The button is hidden right away, before RefreshRewardButton next runs.
    /// </summary>
    private void HandleRewardButtonClick(GameObject sender)
    {
        Manager.DailyRewardManager.ShowDailyRewardPopup();
        rewardButton.SetActive(false);
    }

    /// <summary>
    /// A sender found in mapButtons at index i opens dungeon i + 1's stage list.
    /// </summary>
    private void HandleMapButtonClick(GameObject sender)
    {
        for(int i = 0; i < mapButtons.Length; ++i)
        {
            if(sender == mapButtons[i])
            {
                ShowMapPopup(i + 1);
                return;
            }
        }
        
		// A sender that matches no map button starts bonus stage 1 with the preset profile for
		// that stage.
		userProfile.CurrentDungeon = DungeonConfiguration.BONUS_MAP;
        userProfile.CurrentStage = 1;
        userProfile.LoadPresetUserProfile(userProfile.CurrentDungeon, userProfile.CurrentStage);
        Manager.SceneManager.OnClickContinue();
    }

    /// <summary>
    /// Builds stage buttons for every dungeon, dungeon 1 first, all under the same
    /// stageButtonParent, so later dungeons add to earlier ones; stageName and currentDungeon end
    /// on the last dungeon.
    /// </summary>
    private void ShowAllMapPopup()
    {
        int dungeonCnt = Manager.DungeonConfig.GetTotalDungeons();
        for (int dungeon = 1; dungeon < dungeonCnt+1; dungeon++)
        {
            currentDungeon = dungeon;
            int totalStages = Manager.DungeonConfig.GetTotalStages(dungeon);

            Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(dungeon);

            Definition dungeonSettingDef = Manager.DungeonConfig.getDungeonSetting(dungeon);
            // levelConfig maps stage numbers "1", "2" and so on to global level numbers; a missing
            // entry makes int.Parse throw.
            Definition levelConfig = (Definition)dungeonSettingDef.ChildObjectMap["levelConfig"];

            if (dungeonDef.AttributeMap["nameKey"] != null)
            {
                stageName.enabled = true;
                stageName.text = Localization.instance.Get(dungeonDef.GetAttributeValue("nameKey"));
            }            

            popup.SetActive(true);

            for (int stage = 0; stage < totalStages; stage++)
            {
                GameObject instantiated = GameObject.Instantiate(stageButtonPrefab) as GameObject;
                
                int stageLevelRef = int.Parse((string)levelConfig.AttributeMap[(stage+1).ToString()]);

                // Named by global level with three digits, level 7 giving "007".
                instantiated.name = stageLevelRef.ToString("000");
                Transform thisTransform = instantiated.transform;
                thisTransform.parent = stageButtonParent;
                thisTransform.localScale = Vector3.one;

                //find icon
                UISprite icon = null;
                UISprite[] ss = instantiated.GetComponentsInChildren<UISprite>();
                foreach (UISprite spr in ss)
                {
                    if (spr.name.Contains("icon"))
                        icon = spr;
                }


                UILabel levelText = null;
                UILabel epText = null;
                UILabel[] labels = instantiated.GetComponentsInChildren<UILabel>();
                // A label whose name contains "EP" shows the level's costEP, or "0" without one;
                // any other label shows the level number.
                foreach (UILabel label in labels)
                {
                    if (!label.name.Contains("EP"))
                    {
                        levelText = label;
                        label.text = String.Empty + (string)levelConfig.AttributeMap[(stage + 1).ToString()];
                    }
                    else
                    {
                        epText = label;
                        // Level definitions are keyed "level" plus the three-digit level, level 7
                        // giving "level007".
                        LevelDefinition levelDef = Manager.LevelConfig.GetDefinitionByInternalKey("level"+stageLevelRef.ToString("000"));
                        Definition levelSettingDef = (Definition)levelDef.ChildObjectMap["level_setting"];
                                                
                        if(levelSettingDef.AttributeMap.Contains("costEP"))
                        {
                            label.text = levelSettingDef.AttributeMap["costEP"].ToString();
                        }
                        else
                        {
                            label.text = "0";
                        }
                    }
                }

                // Unlocked stages get a click handler and a stageButtons entry. A locked one
                // dereferences levelText, epText and icon, so the prefab has to contain all three.
                if (userProfile.IsStageUnlocked(dungeon, (stage+1)))
                {
                    UIButtonEventDispatcher eventDispatcher = instantiated.GetComponent<UIButtonEventDispatcher>();
                    if (eventDispatcher != null)
                    {
                        eventDispatcher.ClickHandler += HandleStageButtonClick;
                    }

                    stageButtons.Add(instantiated, dungeon + "," + stage);
                }
                else
                {
                    instantiated.GetComponent<UIButton>().isEnabled = false;
                    levelText.color = Color.gray;
                    epText.enabled = false;
                    icon.enabled = false;
                }
            }

            UITable table = stageButtonParent.GetComponent<UITable>();
            if (table != null)
            {
                table.Reposition();
            }

            // The new label goes over lastStage on a grid of five per row, 110 apart. lastStage 7
            // gives column 1 and row 1: x = parent + 140, y = parent - 130.
            if (dungeon == lastDungeon && userProfile.LevelProgress[lastDungeon] < 21)
            {
                newLabel.gameObject.active = true;
                newLabel.localPosition = new Vector3(stageButtonParent.localPosition.x + ((lastStage - 1) % 5) * 110+30, stageButtonParent.localPosition.y - ((lastStage - 1) / 5) * 110-20, -2);
            }
            else
            {
                newLabel.gameObject.active = false;
            }
        }
    }

    /// <summary>
    /// Builds the stage list for one dungeon only; buttons are named by stage index and labelled 1
    /// to totalStages.
    /// </summary>
    private void ShowMapPopup(int mapId)
    {
        // The list shown before (every dungeon's stages at Start) is closed first.
        HideMapPopup();
        currentDungeon = mapId;
        int totalStages = Manager.DungeonConfig.GetTotalStages(mapId);
        Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(mapId);

        if (dungeonDef.AttributeMap["nameKey"] != null)
        {
            stageName.enabled = true;
            stageName.text = Localization.instance.Get(dungeonDef.GetAttributeValue("nameKey"));
        }

        popup.SetActive(true);

        for (int i = 0; i < totalStages; i++)
        {
            GameObject instantiated = GameObject.Instantiate(stageButtonPrefab) as GameObject;
            instantiated.name = i.ToString("000");
            Transform thisTransform = instantiated.transform;
            thisTransform.parent = stageButtonParent;
            thisTransform.localScale = Vector3.one;

            UILabel levelText = instantiated.GetComponentInChildren<UILabel>();
            levelText.text = String.Empty + (i + 1);

            // Same unlock rule as ShowAllMapPopup, but a locked stage only greys its first label.
            if (userProfile.IsStageUnlocked(mapId, (i + 1)))
            {
                UIButtonEventDispatcher eventDispatcher = instantiated.GetComponent<UIButtonEventDispatcher>();
                if (eventDispatcher != null)
                {
                    eventDispatcher.ClickHandler += HandleStageButtonClick;
                }

                stageButtons.Add(instantiated, mapId + "," + i);
            }
            else
            {
                instantiated.GetComponent<UIButton>().isEnabled = false;
                levelText.color = Color.gray;
            }
        }

        UITable table = stageButtonParent.GetComponent<UITable>();

        if (table != null)
        {
            table.Reposition();
        }

        if (mapId == lastDungeon && userProfile.LevelProgress[lastDungeon] < 21)
        {
            newLabel.gameObject.active = true;
            newLabel.localPosition = new Vector3(stageButtonParent.localPosition.x + ((lastStage - 1) % 5) * 110 + 30,
                stageButtonParent.localPosition.y - ((lastStage - 1) / 5) * 110 - 20, -2);
        }
        else
        {
            newLabel.gameObject.active = false;
        }
    }

    /// <summary>
    /// Creates one button per configured extra stage that has a parentStage setting, then starts
    /// the coroutine that keeps cooldowns current.
    /// </summary>
    public void ShowBounsStage()
    {
        List<KeyValuePair<int, KeyValuePair<Definition, string>>> listStages = Manager.DungeonConfig.ExtraStages;


        for(int i = 0; i < listStages.Count; ++i)
        {
            // Extra stage i is bonus-map level i + 1; costEP must be in its LevelSetting or the
            // indexer lookup fails.
            LevelDefinition stageLevel = Manager.LevelConfig.GetLevel(DungeonConfiguration.BONUS_MAP, i + 1);

            string costEP = stageLevel.LevelSetting["costEP"];            
            
            string parentStageString;
            if(stageLevel.LevelSetting.TryGetValue("parentStage", out parentStageString))
            {
                GameObject instantiatedClone = GameObject.Instantiate(bonusStageButtonPrefab) as GameObject;
                instantiatedClone.name = i.ToString("000");
                Transform thisTransform = instantiatedClone.transform;
                thisTransform.parent = bonusStageButtonParent;
                thisTransform.localScale = Vector3.one;
                thisTransform.localPosition = Vector3.zero;

                int parentStage = int.Parse(parentStageString);
                // A bonus stage opens once the stage level reached meets its parentStage. With
                // parentStage 10: level 10 unlocks it and marks it new, level 12 unlocks it only,
                // level 8 leaves it locked.
                int stageLevelManager = Manager.DungeonConfig.GetStageLevel(lastDungeon, lastStage);
                if(parentStage <= stageLevelManager)
                {
                    if(parentStage == stageLevelManager)
                    {
                        newBounsStage = true;
                    }
                    UIButtonEventDispatcher eventDispatcher = instantiatedClone.GetComponent<UIButtonEventDispatcher>();
                    if (eventDispatcher != null)
                    {
                        eventDispatcher.ClickHandler += HandleBonusStageButtonClick;
                    }

                    // Cooldown starts hidden; UpdateBonusStageCooldown shows it when the stage was
                    // played too recently.
                    thisTransform.Find("Cooldown").gameObject.SetActive(false);
                    thisTransform.Find("EPLabel").gameObject.GetComponent<UILabel>().text = costEP;
                }
                else
                {                    
                    // Locked bonus buttons are disabled, show Lock, and hide cost and icon.
                    instantiatedClone.GetComponent<UIButton>().isEnabled = false;
                    thisTransform.Find("Cooldown").gameObject.SetActive(false);
                    thisTransform.Find("Lock").gameObject.SetActive(true);
                    thisTransform.Find("EPLabel").gameObject.SetActive(false);
                    thisTransform.Find("icon").gameObject.SetActive(false);
                }
                bonusStageButtons.Add(thisTransform);
            }
        }

        UITable table = bonusStageButtonParent.GetComponent<UITable>();
        if (table != null)
        {
            table.Reposition();
        }
        StartCoroutine(UpdateBonusStageCooldown());
    }

    /// <summary>
    /// Reverses the "dungeon,stage" value: "2,4" sets dungeon 2 and stage 5, because the stored
    /// stage is zero-based.
    /// </summary>
    private void HandleStageButtonClick(GameObject sender)
    {
        string stageClicked = stageButtons[sender];
        string[] stageInfo = stageClicked.Split(new char[] { ',' });
        userProfile.CurrentDungeon = int.Parse(stageInfo[0]);
        userProfile.CurrentStage = int.Parse(stageInfo[1]) + 1;
        userProfile.GameMode = GamePlayMode.PVE;
        Manager.SceneManager.LoadSceneWithLoadingScreen(Scene.UpgradeMenu);
    }

    /// <summary>
    /// The button's index in bonusStageButtons picks the bonus stage, index 0 being stage 1; the
    /// preset profile is loaded before continuing.
    /// </summary>
    private void HandleBonusStageButtonClick(GameObject sender)
    {
        for(int i = 0; i < bonusStageButtons.Count; ++i)
        {
            if(sender == bonusStageButtons[i].gameObject)
            {
                userProfile.CurrentDungeon = DungeonConfiguration.BONUS_MAP;
                userProfile.CurrentStage = i + 1;
                userProfile.LoadPresetUserProfile(userProfile.CurrentDungeon, userProfile.CurrentStage);
                Manager.SceneManager.OnClickContinue();
                return;
            }
        }        
    }

    /// <summary>
    /// Clears stageButtons together with the buttons, so no dictionary key refers to a destroyed
    /// object.
    /// </summary>
    private void HideMapPopup()
    {
        newLabel.gameObject.active = false;
        stageButtons.Clear();

        // Destroy is deferred to the end of the frame, so the children are still attached while
        // this method returns.
        foreach (Transform child in stageButtonParent)
        {
            GameObject.Destroy(child.gameObject);
        }

        popup.SetActive(false);
    }

    #region PopupMessageProcess
    /// <summary>
    /// Waits 0.3 seconds, by which time Start has run ShowBounsStage, so newBounsStage is set
    /// before the gift stage check.
    /// </summary>
    private IEnumerator DisplayPopup()
    {
		yield return new WaitForSeconds(0.3f);

        // The PVP button, hidden by its own Start, shows while the online battle is open.
        lobbyButton.SetActive(Manager.NetworkEventManager.PassAcceptanceTest());

        // Only one of the three popups starts here: the EP unlock if ProcessAutoUpgradeEP returns
        // true, else the gift stage one, else the rating one.
        if(Manager.EnergyControl.ProcessAutoUpgradeEP())
        {
            DisplayUnlockPopup();
        }		
        else if(!DisplayUnlockGiftStagePopup())
        {
            DisplayRatingPopup();
        }
	}

    /// <summary>
    /// Announces a newly reached dungeon with its image, name and description after a 0.3 second
    /// delay.
    /// </summary>
    private IEnumerator ShowNewDungeonMessage()
	{
		yield return new WaitForSeconds(0.3f);
        Debug.Log("ShowNewDungeonMessage");

        Localization loc = Localization.instance;
        Definition dunDef = config.getDungeonSetting(lastDungeon);
        Hashtable attMap = new Hashtable();
        // An UnlockNotificationDungeon of 0 shows nothing, but the value below is still recorded.
        if(userProfile.UnlockNotificationDungeon == 0)
        {
            //not displayed
        }
        else
        {
            attMap.Add("Image", dunDef.GetAttributeValue("image"));
            attMap.Add("ImageText", "[00FFFF]" + loc.Get(dunDef.GetAttributeValue("nameKey")));
            attMap.Add("Message", loc.Get(dunDef.GetAttributeValue("descKey")));
            attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
            attMap.Add("Title", loc.Get("txt_Unlock"));
            attMap.Add("OKButtonPosition", "318,5");

            // The popup type here is ConfirmBuy, number 9.
            string defKey = ((int)PopupType.ConfirmBuy).ToString();
            Definition msgDef = new Definition(defKey);
            msgDef.AttributeMap = attMap;	
        
        	Manager.PopupManager.ShowPopup(ConfirmUnlockDungeon, msgDef);
        	Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Unlock);
        }

		// Records lastDungeon as announced and saves, so Init won't start this message again until
		// a further dungeon is reached.
		if(!comingSoon)
        {
            userProfile.UnlockNotificationDungeon = lastDungeon;
            userProfile.SaveUserProfile();
        }
	}

    /// <summary>
    /// Response callback for the dungeon and bonus stage unlock popups; it takes no action on the
    /// response.
    /// </summary>
    public void ConfirmUnlockDungeon(PopupResponse response)
    {
    	
    }

    /// <summary>
    /// Can ask for a rating only on stage levels 3, 9 and 14, with RatingPopupPercentage as the
    /// chance; every other path goes to ShowSpecialPackagePopup.
    /// </summary>
    private void DisplayRatingPopup()
    {
        UserProfileManager ump = Manager.UserProfileManager;
        // A percentage of 0 means the rating question is over for good, set by Confirm or by
        // halving below 0.25.
        if(ump.RatingPopupPercentage == 0)
        {
            ShowSpecialPackagePopup();
            return;
        }
        UserProfile userfile = ump.GetSelectedProfile();
        int stageLevel = Manager.DungeonConfig.GetStageLevel(userfile.CurrentDungeon, userfile.CurrentStage);
        Localization loc = Localization.instance;
        Debug.Log("DisplayRatingPopup - " + ump.RatingPopupPercentage);
        Debug.Log("DisplayRatingPopup - " + stageLevel);

        switch(stageLevel)
        {
            case 3:
            case 9:
            case 14:
                float ratingPopupRate = UnityEngine.Random.Range(0f, 1f);
                if(ratingPopupRate < ump.RatingPopupPercentage)
                {
                    Debug.Log("DisplayRatingPopup - Popup");
                    Hashtable attMap = new Hashtable();
                    attMap.Add("Title", " ");
                    attMap.Add("Message", loc.Get("txt_askRatingMsg"));
                    attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
                    attMap.Add("CancelButtonLabel", loc.Get("txt_askMeLater"));
                    attMap.Add("CloseButtonVisible", "false");
                    attMap.Add("PopupIcon", "icon_caution");
                    string defKey = ((int)PopupType.DisplayMessage).ToString();
                    Definition msgDef = new Definition(defKey);
                    msgDef.AttributeMap = attMap;	
                    Manager.PopupManager.ShowPopup(PressRatingPopup, msgDef);
                }
                else
                {
                    ShowSpecialPackagePopup();
                }
			break;
		default:
            ShowSpecialPackagePopup();    
            break;
        }
    }

    /// <summary>
    /// Confirm stops future asks and opens the store page picked by Manager.CurrentStore.
    /// </summary>
    public void PressRatingPopup(PopupResponse response)
    {
        UserProfileManager ump = Manager.UserProfileManager;
        switch(response)
        {
            case PopupResponse.Confirm:
                ump.RatingPopupPercentage = 0;
                
                if(Manager.CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Google))
                {
                    Application.OpenURL("market://details?id=com.galrelix.google.gdseason");
                }
                else
                {
                    Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.galrelix.google.gdseason");
                }
            break;

            case PopupResponse.Cancel:
            case PopupResponse.Close:
                UserProfile profile = ump.GetSelectedProfile();
                // Each Cancel or Close halves the chance, dropping to 0 below 0.25: 0.6 goes to
                // 0.3, then 0.15, which becomes 0.
                ump.RatingPopupPercentage *= 0.5f;
                if(ump.RatingPopupPercentage < 0.25f)
                {
                    ump.RatingPopupPercentage = 0;
                }
            break;

            // When the rating popup finishes hiding, the offer step of the chain runs.
            case PopupResponse.FinishHide:
                ShowSpecialPackagePopup();
            break;
        }
    }
	
	/// <summary>
	/// Tells the player the selected hero's EP capacity went up, formatting EnergyCapacity into the
	/// localized text; no response callback is needed.
	/// </summary>
	private void DisplayUnlockPopup()
	{
		Localization loc = Localization.instance;

		Hashtable attMap = new Hashtable();
		attMap.Add("Title", loc.Get("txt_EndMessageTitle"));
		attMap.Add("TitleScale", "35,35");

        EPProfile epProfile = Manager.EnergyControl.GetEPProfile(Manager.UserProfileManager.GetSelectedHero());
        attMap.Add("Message", string.Format(loc.Get("txt_unlockEPLevel"), epProfile.EnergyCapacity));
		attMap.Add("MessagePosition", "0,-160");
		attMap.Add("Image", "gra_epbar_png");
		attMap.Add("ImagePosition", "0,-50");
		attMap.Add("ImageText", string.Empty);
		attMap.Add("PopupIcon", "icon_caution");
		attMap.Add("CloseButtonVisible", "false");
		attMap.Add("OKButtonLabel", loc.Get("txt_OK"));

		string defKey = ((int)PopupType.DisplayMessage).ToString();
		Definition msgDef = new Definition(defKey);
		msgDef.AttributeMap = attMap;	
		
		Manager.PopupManager.ShowPopup(null, msgDef);
		Manager.Audio.SoundControl.PlaySFX(1);
	}
	
	/// <summary>
	/// Returns true only when it shows the popup, which stops DisplayPopup from going on to the
	/// rating popup.
	/// </summary>
	private bool DisplayUnlockGiftStagePopup()
	{
		int stageLevel = Manager.DungeonConfig.GetStageLevel(lastDungeon, lastStage);
		// Shows only when ShowBounsStage found a bonus stage whose parent is the reached level and
		// that level wasn't announced yet.
		if(userProfile.UnlockNotiLevelInMap != stageLevel && newBounsStage)
		{
			Debug.Log("DisplayUnlockGiftStagePopup " + userProfile.UnlockNotiLevelInMap);
			//gift stage popup
			
			Localization loc = Localization.instance;
			Hashtable attMap = new Hashtable();
			attMap.Add("Title", loc.Get("txt_EndMessageTitle"));
			attMap.Add("Message", loc.Get("txt_unlockBounsStage"));
			attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
            attMap.Add("PopupIcon", "icon_caution");
            attMap.Add("CloseButtonVisible", "false");

			string defKey = ((int)PopupType.DisplayMessage).ToString();
			Definition msgDef = new Definition(defKey);
			msgDef.AttributeMap = attMap;	
			
			Manager.PopupManager.ShowPopup(ConfirmUnlockDungeon, msgDef);
			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Unlock);
			// Saving the level here keeps the same bonus stage announcement from showing on later
			// visits.
			userProfile.UnlockNotiLevelInMap = stageLevel;
            userProfile.SaveUserProfile();
			
			return true;
		}
		return false;
	}

    /// <summary>
    /// With about a 70% chance, offers the first limited-time package whose retentionPeriod in
    /// hours is still ahead of the time since install.
    /// </summary>
    public void ShowSpecialPackagePopup()
    {
        float randRollPercent = UnityEngine.Random.Range(0f, 1f);

        if(randRollPercent > SHOW_SPECIAL_OFFER_RATE)
        {
            return;
        }

        PackageConfiguration packageConfig = Manager.PackageConfig;

        ArrayList packageList = packageConfig.GetPackageListByType(PackageConfiguration.PackageType.LimitedTime);
        if(packageList.Count < 1)
        {
            return;
        }
        Definition packageDef = null;
        TimeSpan timeSpan = Manager.InstalledTimeSpan;
        double totalHour = timeSpan.TotalHours;

        // Takes the first match in list order. Installed 30 hours ago with periods 24 then 48, the
        // 48-hour package is offered.
        foreach(object objPackage in packageList)
        {
            Definition def = (Definition)objPackage;
            int period = int.Parse(def.GetAttributeValue("retentionPeriod"));
            if(period > totalHour)
            {
                 packageDef = def;
                break;
            }
        }

        if(packageDef == null)
        {
            return;
        }

        // qtyCoins and qtyGems must parse as integers or int.Parse throws.
        int qtyCoins = int.Parse(packageDef.GetAttributeValue("qtyCoins"));
        int qtyGems = int.Parse(packageDef.GetAttributeValue("qtyGems"));
        string price = packageDef.GetAttributeValue("price");

        specialPackageKey = packageDef.Key;

        Localization loc = Localization.instance;
        Hashtable attMap = new Hashtable();
        attMap.Add("Title", " ");
        attMap.Add("Message", loc.Get("txt_specialDeal24h"));
        attMap.Add("ImageText", string.Format(loc.Get("txt_specialDealDesc"), qtyCoins, qtyGems, price));
        attMap.Add("OKButtonLabel", loc.Get("txt_Buy"));
        attMap.Add("OKButtonPosition", "0,150");
        attMap.Add("CancelButtonVisible", "false");
        attMap.Add("CloseButtonVisible", "true");
        
        string defKey = ((int)PopupType.PurchaseOffer).ToString();
        Definition msgDef = new Definition(defKey);
        msgDef.AttributeMap = attMap;   
        Manager.PopupManager.ShowPopup(OnPressSpecialPackagePopup, msgDef);
    }

    /// <summary>
    /// Confirm with a connection starts the purchase and clears the key; without one an error popup
    /// shows and the key stays.
    /// </summary>
    public void OnPressSpecialPackagePopup(PopupResponse response)
    {
        switch(response)
        {
            case PopupResponse.Confirm:
                if(Manager.NetworkEventManager.IsConnectedToInternet())
                {
                    if(!string.IsNullOrEmpty(specialPackageKey))
                    {
                        Manager.M3Wrapper.PurchasePackage(specialPackageKey);
                    }
                    specialPackageKey = string.Empty;
                }
                else
                {
                    Localization loc = Localization.instance;
                    Hashtable attMap = new Hashtable();
                    attMap.Add("PopupIcon", "caution_title");
                    attMap.Add("Title", loc.Get("txt_ConnectionError"));
                    attMap.Add("Message", loc.Get("txt_NoInternetAccessError"));
                    attMap.Add("OKButtonLabel", loc.Get("txt_OK"));
                    string defKey = ((int)PopupType.DisplayMessage).ToString();
                    Definition msgDef = new Definition(defKey);
                    msgDef.AttributeMap = attMap;   
                    Manager.PopupManager.ShowPopup(null, msgDef);
                }
            break;

            case PopupResponse.Cancel:
            case PopupResponse.Close:
            break;
        }
    }
    
    /// <summary>
    /// Each frame while playing, updates cooldowns for bonus stages whose parentStage is strictly
    /// below the reached level. The button at index i shows the time left until last play plus
    /// interval seconds, or re-enables after it.
    /// </summary>
    private IEnumerator UpdateBonusStageCooldown()
    {        
        // Indexed by the same i as extraStages and bonusStageButtons, so these three lists must
        // line up.
        List<DateTime> bonusStageLastPlayedTime = userProfile.BonusStageLastPlayedTime;
        List<KeyValuePair<int, KeyValuePair<Definition, string>>> extraStages = Manager.DungeonConfig.ExtraStages;

        while(Application.isPlaying)
        {
            DateTime now = DateTime.Now;

            for(int i = 0; i < extraStages.Count; ++i)
            {
                LevelDefinition stageDef = Manager.LevelConfig.GetLevel(DungeonConfiguration.BONUS_MAP, i + 1);
                string parentStageString;
                if(stageDef.LevelSetting.TryGetValue("parentStage", out parentStageString))
                {
                    int parentStage = int.Parse(parentStageString);
                    int stageLevel = Manager.DungeonConfig.GetStageLevel(lastDungeon, lastStage);
                    if(parentStage < stageLevel)
                    {
                        string intervalString;
                        if(stageDef.LevelSetting.TryGetValue("interval", out intervalString))
                        {
                            Transform bonusStageButton = bonusStageButtons[i];
                            int interval = int.Parse(intervalString);
                            TimeSpan timeSpan = now - bonusStageLastPlayedTime[i];
                            if(timeSpan.TotalSeconds < interval)
                            {
                                bonusStageButton.GetComponent<UIButton>().isEnabled = false;
                                Transform cooldownTransfrom = bonusStageButton.Find("Cooldown");
                                DateTime targetTime = bonusStageLastPlayedTime[i].AddSeconds(interval);
                                TimeSpan timeLeft = targetTime - now;
                                UILabel cooldownLabel = cooldownTransfrom.GetComponent<UILabel>();                                
                                // Hours use TotalHours so waits past a day keep counting: 26h 5m
                                // 9s left shows "26:05:09".
                                cooldownLabel.text = Mathf.Floor((float)timeLeft.TotalHours).ToString("00") +":"+ timeLeft.Minutes.ToString("00") + ":" + timeLeft.Seconds.ToString("00");
                                cooldownTransfrom.gameObject.SetActive(true);
                            }
                            else
                            {
                                bonusStageButton.GetComponent<UIButton>().isEnabled = true;
                                bonusStageButton.Find("Cooldown").gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
            // Runs again at the end of each frame, so the label counts down every frame.
            yield return new WaitForEndOfFrame();
        }
    }
    
    #endregion

    /// <summary>
    /// Debug GUI drawing: ten buttons scroll the panel by (i - 1) * 120, button 0 moving it by
    /// -120, plus a toggle for a level grid.
    /// </summary>
    private void OnGUI2()
    {
        for(int i=0; i<10; ++i)
			if(GUI.Button(new Rect(10, 10+i*40, 150, 30), (i).ToString()))
			   {
				float posY = (i-1)*120;
				popup.GetComponent<UIDraggablePanel>().MoveRelative(new Vector3(0, posY, 0));
			}
        
        string levels = !showLevels ? "Shows Levels" : "Hide Levels";
        if(GUI.Button(new Rect(Screen.width / 2 + 10, 10, 150, 30), levels))
        {
            showLevels = !showLevels;
        }
        
        if (!showLevels)
            return;
        
        Vector2 GUIOffset = new Vector2((Screen.width / 2) - 225, 50);
        
        
        GUI.Label(new Rect(110, 10, 200, 20), "Dungeon :"+(currentDungeon+1).ToString());
        if(userProfileMgr != null && userProfileMgr.GetSelectedHero() != null)
            GUI.Label(new Rect(Screen.width-150, 10, 200, 20), "Selected Hero:"+userProfileMgr.GetSelectedHero());
        
        if(lastTouchLevel != -1)
        {
            GUI.Label(new Rect(Screen.width / 2 - 150, 10, 150, 40), "Confirm to level "+ lastTouchLevel + "?\ntap again to confirm");
        }
        
        
        // The grid has ten buttons per row and two rows per dungeon; a click sets that dungeon and
        // stage in the profile and saves.
        totalLevel = Manager.LevelConfig.DefParser.GetTotalChildren();
        	
        int dungeonCnt = Manager.DungeonConfig.GetTotalDungeons();
            for(int dungeon=0; dungeon<dungeonCnt; ++dungeon)
            {
            	Definition dungeonDef = Manager.DungeonConfig.getDungeonSetting(dungeon+1);                
            	Definition levelConfig = (Definition)dungeonDef.ChildObjectMap["levelConfig"];
                if(levelConfig != null)
                {
                    int xx = 0;
                    for(int i=1; i<levelConfig.AttributeMap.Keys.Count+1; ++i)
                    {
                        int stageLevelRef = int.Parse((string)levelConfig.AttributeMap[i.ToString()]);
                        if (GUI.Button(new Rect(GUIOffset.x + 45*(xx%10), GUIOffset.y + 45*(xx/10 + dungeon*2), 40, 40), "Lv "+stageLevelRef))
                        {
                            userProfile.CurrentDungeon = dungeon+1;
                            userProfile.CurrentStage = i;
                            lastTouchLevel = stageLevelRef;
                            userProfileMgr.GetSelectedProfile().SaveUserProfile();
                        }
                        ++xx;
                    }
                }
            }
        
    }
    
    /// <summary>
    /// Debug GUI drawing with one button per extra stage, each starting bonus stage i + 1 the way
    /// HandleBonusStageButtonClick does.
    /// </summary>
    private void OnGUI3()
    {
        List<KeyValuePair<int, KeyValuePair<Definition, string>>> listStages = Manager.DungeonConfig.ExtraStages;
        

        for(int i = 0; i < listStages.Count; ++i)
        {
            if(GUI.Button(new Rect(20 + 100 * i, 70, 100, 30), "Bonus " + (i+1)))
            {
                userProfile.CurrentDungeon = DungeonConfiguration.BONUS_MAP;
                userProfile.CurrentStage = i+1;
                userProfile.LoadPresetUserProfile(userProfile.CurrentDungeon, userProfile.CurrentStage);
                Manager.SceneManager.OnClickContinue();
            }
        }        
    }
}
