/*
 * Keeps one persistent Manager object alive across scenes and serves as a static lookup point for
 * the game's managers, configuration components and network helpers. Most static properties call
 * LoadManager first, which finds a GameObject named "Manager" or instantiates it from a prefab.
 * They then fetch the wanted component from that object or its children, or add one, and cache it
 * in a static field. Awake registers the instance, eagerly caches several configuration
 * components, seeds default profiles on first run in the init scene, then loads the title scene.
 * It also records a one-time install timestamp in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using Muneris;

public class Manager : MonoBehaviour
{
	/// <summary>
	/// Passed to FacebookWrapper.Init the first time the FacebookWrapper property resolves a
	/// component.
	/// </summary>
	public const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";

	public const string PACKAGE_ID = "com.galrelix.google.gdseason";
	/// <summary>
	/// VerifyAPKSignature compares the string the Java side returns for PACKAGE_ID against this
	/// value, and only an exact match counts as verified.
	/// </summary>
	public const string KEY_HASH = "YOUR_KEY_HASH";
		
	/// <summary>
	/// Version compares these names, obtained through Enum.GetName, with CurrentStore, so
	/// CurrentStore must hold one of them spelled exactly ("ITunes", "Google", "Amazon").
	/// </summary>
	public enum Store { ITunes, Google, Amazon };
		
	/// <summary>
	/// Set by Awake and looked up by LoadManager; every lazy accessor except PhotonNetworkManager
	/// reads components through it.
	/// </summary>
	private static Manager instance;	
	private static AudioManager audioManager;
	private static SceneManager sceneManager;
	private static PanelManager panelManager;
	private static PopupManager popupManager;
		
	private static M3Wrapper m3Wrapper;
		
	/// <summary>
	/// Version returns one of these three strings depending on CurrentStore.
	/// </summary>
	private static string version_google = "v1.0.4 (G)";
	private static string version_amazon = "v1.0.0 (A)";
	private static string version_itunes = "v1.0.0 (I)";
		
	/// <summary>
	/// The comparison in Version is a case-sensitive string equality, so a value such as "google"
	/// would not match and would fall through to the Amazon version.
	/// </summary>
	public static string CurrentStore = "Google";
		
	//////////////////////
	// Game Manager
	//////////////////////
	private static UserProfileManager userProfileMgr;
	private static DailyRewardManager dailyRewardManager;
		
	private static AchievementManager achManager;
	private static AchievementConfiguration achConfig;
	
	private static VersionControl versionControl;
	private static EnergyControl energyControl;
		
	private static GameConfiguration gameConfig;
	private static LevelConfiguration levelConfig;
	private static EnvUnitConfiguration envUnitConfig;
	private static ArmyUnitConfiguration armyUnitConfig;
		
	private static SpecialAttackConfiguration spConfig;
	private static ItemConfiguration itemConfig;
	private static DungeonConfiguration dungeonConfig;
	private static PackageConfiguration packageConfig;
	private static GiftConfiguration giftConfig;
	private static TutorialConfiguration tutorialConfig;
		
	private static UpgradeManager upgradeManager;
		
	/// <summary>
	/// Unlike the other services, this is a plain object created with new, so it does not need the
	/// Manager GameObject and never calls LoadManager.
	/// </summary>
	private static PhotonNetworkManager photonNetworkManager;
	private static NetworkEventManager networkEventManager;
	private static RequestManager requestManager;
	private static ResponseManager responseManager;
	private static FacebookWrapper facebookWrapper;

	/// <summary>
	/// Returns the first-launch time as UTC ticks in string form; the first read creates and stores
	/// it, and later reads return the stored value unchanged.
	/// </summary>
	public static string InstallTime {					
		get {
			if (PlayerPrefs.HasKey("InstallTime"))
			{
				return PlayerPrefs.GetString("InstallTime");
			}
			else
			{
				string time = System.DateTime.Now.ToUniversalTime().Ticks.ToString();
				PlayerPrefs.SetString("InstallTime", time);
				return time;
			}
		}
	}
		
	/// <summary>
	/// Ticks are 100-nanosecond units, so a stored time 36,000,000,000 ticks before now gives a
	/// TimeSpan of exactly one hour.
	/// </summary>
	public static TimeSpan InstalledTimeSpan {
		get {
			long nowTimeSpan = System.DateTime.Now.ToUniversalTime().Ticks;
			long installTime = long.Parse(InstallTime);
			return new TimeSpan(nowTimeSpan - installTime);
		}
	}
		
	public static string Version {
		get {
			// Any CurrentStore value other than "ITunes" or "Google", including unknown strings,
			// returns the Amazon version; with "Google" the result is "v1.0.4 (G)".
			if (CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.ITunes))
				return version_itunes;
			else if (CurrentStore == Enum.GetName(typeof(Manager.Store), Manager.Store.Google))
				return version_google;
			else
				return version_amazon;
		}
	}
		
	public static AudioManager Audio {
		get {
			if (audioManager == null) {
				LoadManager();
				// AddComponent always attaches a new AudioManager to the Manager object, rather
				// than looking for one already on the prefab; SceneManager and UpgradeManager work
				// the same way.
				audioManager = instance.gameObject.AddComponent<AudioManager>();
			}
			return audioManager;
		}
	}
		
	public static SceneManager SceneManager {
		get {
			if (sceneManager == null) {
				LoadManager();
				sceneManager = instance.gameObject.AddComponent<SceneManager>();
			}
			return sceneManager;
		}
	}
		
	public static PanelManager PanelManager {
		get {
			if(panelManager == null) {
				LoadManager();
				// GetComponent searches only the root Manager object, not its children; if nothing
				// is found the field stays null, so the next access searches again.
				panelManager = instance.gameObject.GetComponent<PanelManager>();
			}
			
			return panelManager;
		}
	}
		
	public static PopupManager PopupManager {
		get {
			if(popupManager == null) {
				LoadManager();
				popupManager = instance.gameObject.GetComponent<PopupManager>();
			}
			
			return popupManager;
		}
	}
		
	public static M3Wrapper M3Wrapper {
		get {
			if (m3Wrapper == null) {
				LoadManager();
				m3Wrapper = instance.gameObject.GetComponent<M3Wrapper>();
			}
				
			return m3Wrapper;
		}
	}
		
	public static UserProfileManager UserProfileManager {
		get {
			if(userProfileMgr== null) {
				LoadManager();
				// GetComponentInChildren checks the Manager object itself and then its
				// descendants, so these components may sit on child objects of the prefab.
				userProfileMgr = instance.gameObject.GetComponentInChildren<UserProfileManager>();
			}
			
			return userProfileMgr;
		}
	}
		
	public static DailyRewardManager DailyRewardManager {
		get {
			if(dailyRewardManager == null) {
				LoadManager();
				dailyRewardManager = instance.gameObject.GetComponentInChildren<DailyRewardManager>();
			}
			
			return dailyRewardManager;
		}
	}

	public static AchievementManager AchManager {
		get {
			if(achManager == null) {
				LoadManager();
				achManager = instance.gameObject.GetComponentInChildren<AchievementManager>();
			}
			
			return achManager;
		}
	}
		
	public static AchievementConfiguration AchConfig {
		get {
			if(achConfig == null) {
				LoadManager();
				achConfig = instance.gameObject.GetComponentInChildren<AchievementConfiguration>();
			}
			
			return achConfig;
		}
	}
		
	public static VersionControl VersionControl {
		get {
			if(versionControl == null) {
				LoadManager();
				versionControl = instance.gameObject.GetComponentInChildren<VersionControl>();
			}
			
			return versionControl;
		}
	}
		
	public static EnergyControl EnergyControl {
		get {
			if(energyControl == null) {
				LoadManager();
				energyControl = instance.gameObject.GetComponentInChildren<EnergyControl>();
			}
			
			return energyControl;
		}
	}
	
	public static GameConfiguration GameConfig {
		get {
			if(gameConfig == null) {
				LoadManager();
				gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
			}
			
			return gameConfig;
		}
	}
		
	public static LevelConfiguration LevelConfig {
		get {
			if(levelConfig == null) {
				LoadManager();
				levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
			}
			
			return levelConfig;
		}
	}
		
	public static EnvUnitConfiguration EnvUnitConfig {
		get {
			if(envUnitConfig == null) {
				LoadManager();
				envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
			}
			
			return envUnitConfig;
		}
	}
		
	public static ArmyUnitConfiguration ArmyUnitConfig {
		get {
			if(armyUnitConfig == null) {
				LoadManager();
				armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
			}
			
			return armyUnitConfig;
		}
	}
		
	public static SpecialAttackConfiguration SpConfig {
		get {
			if(spConfig == null) {
				LoadManager();
				spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
			}
			
			return spConfig;
		}
	}
		
	public static ItemConfiguration ItemConfig {
		get {
			if(itemConfig == null) {
				LoadManager();
				itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
			}
			
			return itemConfig;
		}
	}
		
	public static DungeonConfiguration DungeonConfig {
		get {
			if(dungeonConfig == null) {
				LoadManager();
				dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();
			}
			
			return dungeonConfig;
		}
	}
		
	public static PackageConfiguration PackageConfig {
		get {
			if(packageConfig == null) {
				LoadManager();
				packageConfig = instance.gameObject.GetComponentInChildren<PackageConfiguration>();
			}
			
			return packageConfig;
		}
	}
		
	public static GiftConfiguration GiftConfig {
		get {
			if(giftConfig == null) {
				LoadManager();
				giftConfig = instance.gameObject.GetComponentInChildren<GiftConfiguration>();
			}
			
			return giftConfig;
		}
	}
		
	public static TutorialConfiguration TutorialConfig {
		get {
			if(tutorialConfig == null) {
				LoadManager();
				tutorialConfig = instance.gameObject.GetComponentInChildren<TutorialConfiguration>();
			}
			
			return tutorialConfig;
		}
	}
		
	public static UpgradeManager UpgradeManager {
		get {
			if(upgradeManager == null) {
				LoadManager();
				upgradeManager = instance.gameObject.AddComponent<UpgradeManager>();
			}
			
			return upgradeManager;
		}
	}
	
	public static PhotonNetworkManager PhotonNetworkManager {
		get {
			if (photonNetworkManager == null) {
				photonNetworkManager = new PhotonNetworkManager();
			}
			return photonNetworkManager;
		}
	}
		
	public static NetworkEventManager NetworkEventManager {
		get {
			if(networkEventManager == null) {
				LoadManager();
				networkEventManager = instance.gameObject.GetComponentInChildren<NetworkEventManager>();
			}
			
			return networkEventManager;
		}
	}
		
	public static RequestManager RequestManager {
		get {
			if(requestManager == null) {
				LoadManager();
				requestManager = instance.gameObject.GetComponentInChildren<RequestManager>();
			}
			
			return requestManager;
		}
	}
		
	public static ResponseManager ResponseManager {
		get {
			if(responseManager == null) {
				LoadManager();
				responseManager = instance.gameObject.GetComponentInChildren<ResponseManager>();
			}
			
			return responseManager;
		}
	}
		
	public static FacebookWrapper FacebookWrapper {
		get {
			if(facebookWrapper == null) {
				LoadManager();
				facebookWrapper = instance.gameObject.GetComponentInChildren<FacebookWrapper>();
				// Init runs only when the field was null, so normally once. It would run again
				// only if the cached component became null, for example after being destroyed.
				facebookWrapper.Init(FB_APP_ID);
			}
			
			return facebookWrapper;
		}
	}
		    
	/// <summary>
	/// Must succeed before any component-based accessor dereferences instance. Instantiating the
	/// prefab runs its Manager's Awake, which sets instance; the following GetComponent assigns the
	/// same component again.
	/// </summary>
	public static void LoadManager()
	{
		if (instance == null)
		{
			GameObject obj = GameObject.Find("Manager");
			if (obj == null)
			{
				obj = (GameObject)Instantiate(Resources.Load("Prefabs/Core/Manager", typeof(GameObject)));
				instance = obj.GetComponent<Manager>();
			}
			else
			{
				instance = obj.GetComponent<Manager>();
			}
		}
	}

	private void Awake()
	{
		// Assigned unconditionally, so if another Manager object wakes later it replaces this
		// reference for all static accessors.
		instance = this;
		// These seven configuration lookups are done eagerly here, so the matching properties skip
		// their lazy lookup later; achievement, package, gift and tutorial configs stay lazy.
		gameConfig = instance.gameObject.GetComponentInChildren<GameConfiguration>();
		levelConfig = instance.gameObject.GetComponentInChildren<LevelConfiguration>();
		envUnitConfig = instance.gameObject.GetComponentInChildren<EnvUnitConfiguration>();
		armyUnitConfig = instance.gameObject.GetComponentInChildren<ArmyUnitConfiguration>();
		spConfig = instance.gameObject.GetComponentInChildren<SpecialAttackConfiguration>();
		itemConfig = instance.gameObject.GetComponentInChildren<ItemConfiguration>();
		dungeonConfig = instance.gameObject.GetComponentInChildren<DungeonConfiguration>();

		// Only the init scene seeds profiles and jumps to the title scene; a Manager created
		// through LoadManager in another scene skips this branch.
		if (Application.loadedLevelName.Equals("InitScene"))
		{
			Application.runInBackground = true;
	
			// A missing "SelectedHero" key is treated as a first run: three default hero profiles
			// and the game config are restored before the title scene loads.
			if (!PlayerPrefs.HasKey("SelectedHero"))
			{
				UserProfileManager.RestoreDefaultProfile("Hero1");
				UserProfileManager.RestoreDefaultProfile("Hero2");
				UserProfileManager.RestoreDefaultProfile("Hero3");
				UserProfileManager.RestoreGameConfig();
			}

			SceneManager.LoadScene(Scene.Title);
		}
		Debug.Log(System.DateTime.Now.ToString("MM/dd/yyyy"));
		
		// check piracy
		if (Application.genuineCheckAvailable && !Application.genuine) {
			Application.Quit();
		}
		
		// Passing the component makes Unity keep its whole GameObject, including child components,
		// across scene loads, so the cached static references stay valid.
		DontDestroyOnLoad(this);

		// Reading the property forces the install time to be written on first launch if it is not
		// already stored.
		string installTime = InstallTime;

		Debug.Log("Manager - string installTime:" + installTime);
	}

	private bool VerifyAPKSignature()
	{
		Debug.Log("start VerifyAPKSignature");
		// Requires the Android runtime: it uses the current activity and calls the static methods
		// Init and then GetHash on a Java class, and Init must run before GetHash.
		AndroidJavaObject activity = ReferenceManager.INSTANCE.CurrentActivity;
		
		AndroidJavaClass PKG_VRIFIER = new AndroidJavaClass("android.LogMsg.TestLog");
		PKG_VRIFIER.CallStatic("Init", new object[] {activity});
		string str = PKG_VRIFIER.CallStatic<string>("GetHash", new object[] {PACKAGE_ID});
		
		bool verified = false;
		// Returns true only when the returned hash equals KEY_HASH exactly.
		if (str.Equals(KEY_HASH)) {
			verified = true;
		} else {
			verified = false;
		}
		
		Debug.Log("end VerifyAPKSignature");
		return verified;
	}

	/// <summary>
	/// Immediate-mode debug panel: a language picker, currency buttons, an ID generator and a
	/// friend-list reset.
	/// </summary>
	public void OnGUI2()
	{	
		GUI.Label(new Rect(110, 10, 90, 20), Localization.instance.currentLanguage);

		for (int i = 0; i < Localization.instance.languages.Length; ++i)
		{
			// Language buttons are stacked 20 pixels apart starting at y = 30, so the third
			// language (i = 2) is drawn at y = 70.
			if (GUI.Button(new Rect(110, 30 + i * 20, 90, 20), Localization.instance.languages[i].name))
			{
				Localization.instance.currentLanguage = Localization.instance.languages[i].name;
			}
		}
		
		if (GUI.Button(new Rect(10, 30, 90, 50), "30 Gems")) {
			// The selected profile is changed in memory and then persisted through SaveCoinsGem;
			// without the save call the change would not be stored.
			userProfileMgr.GetSelectedProfile().Gems += 10;
			userProfileMgr.GetSelectedProfile().SaveCoinsGem();
		}
		if (GUI.Button(new Rect(10, 90, 90, 50), "200 coins")) {
			userProfileMgr.GetSelectedProfile().Coins += 200;
			userProfileMgr.GetSelectedProfile().SaveCoinsGem();
		}

		if (GUI.Button (new Rect(10, 150, 140, 90), "Gen 100 id")) {
			Dictionary<string, string> genIDs = new Dictionary<string, string>();
			string id = string.Empty;
			string log = string.Empty;
			// Keeps generating until 1000 distinct IDs are collected, skipping duplicates, so it
			// ends only if GetUniqueIdByCombine yields at least that many different values.
			while (genIDs.Count < 1000) {
				id = UniqueIdentifier.GetUniqueIdByCombine();
				if (!genIDs.ContainsKey(id)) {
					genIDs.Add(id, id);
					log += id + "\t";
					// IDs are tab-separated, with a newline after every fourth unique ID, giving
					// four IDs per line in the log.
					if (genIDs.Count % 4 == 0) {
						log += "\n";
					}
				}
			}
			Debug.Log (log);
		}

		if (GUI.Button (new Rect(10, 240, 50, 50), "Remove ID")) {
			// Clears the stored list configuration named "FriendList" through UserProfileManager.
			UserProfileManager.ResetListConfig ("FriendList");
		}
	}
}
