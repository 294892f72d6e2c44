using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Keeps the player's data in PlayerPrefs: key-pair config (one string per key), list config (one
/// string per key, the entries joined by ','), the selected hero and its UserProfile, the PVP
/// profiles and record, the social profile, and the store credits waiting to be given.
/// </summary>
public class UserProfileManager : MonoBehaviour
{
	public const string KEY_SELECTED_HERO = "SelectedHero";
	// List config lives under its own prefix, so a list and a key-pair of the same name never meet.
	private const string LIST_PREFIX = "List_";
	private const char LIST_DELIMITER = ',';

	private const string KEY_RATING_POPUP = "RatingPopupPercentage";
	private const float DEFAULT_RATING_POPUP = 1f;
	private const string KEY_CACHED_GEMS = "CachedGems";
	private const string KEY_CACHED_COOKIES = "CachedCookies";
	private const string KEY_CACHED_MSG = "CachedMsg";
	private const string KEY_CACHED_COOKIE_MSG = "CachedCookieMsg";
	private const string KEY_CACHED_TEXT_MSG = "CachedTextMsg";
	public const string KEY_PVP_WIN = "PvpWin";
	public const string KEY_PVP_LOSE = "PvpLose";
	public const string KEY_PVP_DRAW = "PvpDraw";
	// GameConfig record whose costEP is the energy a PVP battle takes; without it PVP is free.
	public const string KEY_PVP_SETTING = "pvpSetting";

	// The selected hero's profile: one object, switched and reloaded in place when another hero is
	// selected, so every holder of the reference (UpgradeManager, panels) sees the selected hero.
	private UserProfile selectedProfile;
	private SocialProfile socialProfile;
	private PvpProfile pvpProfile;
	private PvpProfile enemyProfile;

	#region key-pair and list config
	/// <summary>The stored value, or null when the key was never written.</summary>
	public string GetKeyPairConfig(string key)
	{
		if (!PlayerPrefs.HasKey(key))
			return null;
		return PlayerPrefs.GetString(key);
	}

	public void AddKeyPairConfig(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	/// <summary>The stored entries in the order they were added; empty when none.</summary>
	public List<string> GetListConfig(string key)
	{
		List<string> list = new List<string>();
		string stored = GetKeyPairConfig(LIST_PREFIX + key);
		if (!string.IsNullOrEmpty(stored))
			list.AddRange(stored.Split(LIST_DELIMITER));
		return list;
	}

	public void AddListConfig(string key, string value)
	{
		string stored = GetKeyPairConfig(LIST_PREFIX + key);
		AddKeyPairConfig(LIST_PREFIX + key, string.IsNullOrEmpty(stored) ? value : stored + LIST_DELIMITER + value);
	}

	public void ResetListConfig(string key)
	{
		AddKeyPairConfig(LIST_PREFIX + key, string.Empty);
	}
	#endregion

	#region selected hero and profiles
	/// <summary>The selected hero; the first hero until one is chosen.</summary>
	public string GetSelectedHero()
	{
		string hero = GetKeyPairConfig(KEY_SELECTED_HERO);
		return string.IsNullOrEmpty(hero) ? GlobalConfig.HERO_NAME[0] : hero;
	}

	public void SetSelectedHero(string heroKey)
	{
		AddKeyPairConfig(KEY_SELECTED_HERO, heroKey);
		if (selectedProfile != null)
			GetSelectedProfile();
	}

	public UserProfile GetSelectedProfile()
	{
		string heroKey = GetSelectedHero();
		if (selectedProfile == null)
		{
			selectedProfile = new UserProfile(this, heroKey);
		}
		else if (selectedProfile.HeroKey != heroKey)
		{
			selectedProfile.HeroKey = heroKey;
			selectedProfile.ReloadUserProfile();
		}
		return selectedProfile;
	}

	/// <summary>Reads the selected profile back from storage, dropping unsaved changes.</summary>
	public void ReloadUserProfile()
	{
		GetSelectedProfile().ReloadUserProfile();
	}

	/// <summary>
	/// Puts the hero's stored profile back to its defaults: level 1, the hero's free skills (the
	/// first one selected), free units selected up to the summon limit, locked auto heroes, support
	/// entries at level 1, no coins, no items, progress at dungeon 1 stage 1, no bonus stages,
	/// opening and tutorial not seen, energy level 1 and full. Gems are shared by all heroes and
	/// stay.
	/// </summary>
	public void RestoreDefaultProfile(string heroKey)
	{
		string prefix = heroKey + "_";
		int startLevel = Manager.DungeonConfig.GetStageLevel(1, 1);

		AddKeyPairConfig(prefix + heroKey, "1");

		List<Definition> spList = Manager.SpConfig.GetHeroSPList(heroKey);
		for (int i = 0; i < spList.Count; i++)
			AddKeyPairConfig(prefix + spList[i].Key, i == 0 || IsFreeAtStart(spList[i], startLevel) ? "1" : "-1");

		foreach (Definition def in Manager.ArmyUnitConfig.GetAutoHeroList())
			AddKeyPairConfig(prefix + def.Key, "-1");
		List<string> freeUnits = new List<string>();
		foreach (Definition def in Manager.ArmyUnitConfig.GetSummonableUnitList())
		{
			bool free = IsFreeAtStart(def, startLevel);
			AddKeyPairConfig(prefix + def.Key, free ? "1" : "-1");
			if (free)
				freeUnits.Add(def.Key);
		}
		foreach (Definition def in Manager.EnvUnitConfig.EnvUnitList)
			AddKeyPairConfig(prefix + def.Key, IsFreeAtStart(def, startLevel) ? "1" : "-1");
		AddKeyPairConfig(prefix + Manager.EnvUnitConfig.BaseDef.Key, "1");
		foreach (Definition def in Manager.GameConfig.SupportList)
			AddKeyPairConfig(prefix + def.Key, "1");
		AddKeyPairConfig(prefix + "epLevel", "1");

		ResetListConfig(prefix + "BeforeItem");
		foreach (Definition def in Manager.ItemConfig.BeforeItemList)
		{
			AddListConfig(prefix + "BeforeItem", def.Key);
			AddKeyPairConfig(prefix + def.Key + "_ItemQty", "0");
		}
		List<Definition> inGameItems = Manager.ItemConfig.GetPVEInGameItemList().ArrayToList<Definition>();
		inGameItems.AddRange(Manager.ItemConfig.GetPVPInGameItemList().ArrayToList<Definition>());
		inGameItems.AddRange(Manager.ItemConfig.GetSharedInGameItemList().ArrayToList<Definition>());
		foreach (Definition def in inGameItems)
			AddKeyPairConfig(prefix + def.Key + "_ItemQty", "0");

		AddKeyPairConfig(prefix + "LevelProgress", "1,1");
		ResetListConfig(prefix + "BounsStages");
		for (int i = 0; i < Manager.DungeonConfig.ExtraStages.Count; i++)
		{
			PlayerPrefs.SetInt(prefix + (i + 1) + "_BonusStageLastPlayedTimeLow", 0);
			PlayerPrefs.SetInt(prefix + (i + 1) + "_BonusStageLastPlayedTimeHigh", 0);
		}
		AddKeyPairConfig(prefix + "NewDungeon", "0");
		AddKeyPairConfig(prefix + "CoinTotal", "0");
		AddKeyPairConfig(prefix + "UnlockNotificationLevel", "0");
		AddKeyPairConfig(prefix + "UnlockNotificationDungeon", "0");
		AddKeyPairConfig(prefix + "UnlockNotiLevelMap", "0");
		AddKeyPairConfig(prefix + "WatchedOpening", "0");
		AddKeyPairConfig(prefix + "PassedTutorial", "0");

		ObjectLevelDefinition epLevel = Manager.GameConfig.GetSpecificLevel("epLevel", 1);
		PlayerPrefs.SetInt(prefix + "Energy", int.Parse(epLevel.GetAttributeValue("capacity")));
		AddKeyPairConfig(prefix + "LastEPPointTime", DateTime.Now.ToString());

		// The selections and summon lists are written through the profile's own save, so they
		// have the layout its load reads.
		UserProfile profile = selectedProfile;
		if (profile != null && profile.HeroKey == heroKey)
			profile.ReloadUserProfile();
		else
			profile = new UserProfile(this, heroKey);
		profile.SelectedSP = new List<string>();
		if (spList.Count > 0)
			profile.SelectedSP.Add(spList[0].Key);
		profile.SelectedArmy = freeUnits.GetRange(0, Math.Min(Math.Min(freeUnits.Count, profile.SummonLimit), 4));
		profile.ActivatedItem = new List<string>();
		profile.SlotItemKey[0] = new List<string>();
		profile.SlotItemKey[1] = new List<string>();
		foreach (Definition def in Manager.ItemConfig.GetSharedInGameItemList())
			profile.SlotItemKey[1].Add(def.Key);
		profile.SaveUserProfile();
	}

	/// <summary>Owned from the start: no unlock level above the first stage and no unlock price.</summary>
	private bool IsFreeAtStart(Definition def, int startLevel)
	{
		string unlockLevel = def.GetAttributeValue("unlockLevel");
		string unlockPrice = def.GetAttributeValue("unlockPrice");
		return (unlockLevel == null || int.Parse(unlockLevel) <= startLevel)
			&& (unlockPrice == null || unlockPrice == "0");
	}

	/// <summary>
	/// The game-wide settings of a first launch: the first hero selected and the rating request
	/// at full chance.
	/// </summary>
	public void RestoreGameConfig()
	{
		SetSelectedHero(GlobalConfig.HERO_NAME[0]);
		RatingPopupPercentage = DEFAULT_RATING_POPUP;
	}
	#endregion

	#region store credits and messages waiting to be shown
	public int CachedGems
	{
		get { return GetInt(KEY_CACHED_GEMS); }
		set { AddKeyPairConfig(KEY_CACHED_GEMS, value.ToString()); }
	}

	public int CachedCookies
	{
		get { return GetInt(KEY_CACHED_COOKIES); }
		set { AddKeyPairConfig(KEY_CACHED_COOKIES, value.ToString()); }
	}

	public string CachedMsg
	{
		get { return GetKeyPairConfig(KEY_CACHED_MSG) ?? string.Empty; }
		set { AddKeyPairConfig(KEY_CACHED_MSG, value ?? string.Empty); }
	}

	public string CachedCookieMsg
	{
		get { return GetKeyPairConfig(KEY_CACHED_COOKIE_MSG) ?? string.Empty; }
		set { AddKeyPairConfig(KEY_CACHED_COOKIE_MSG, value ?? string.Empty); }
	}

	public string CachedTextMsg
	{
		get { return GetKeyPairConfig(KEY_CACHED_TEXT_MSG) ?? string.Empty; }
		set { AddKeyPairConfig(KEY_CACHED_TEXT_MSG, value ?? string.Empty); }
	}

	/// <summary>The chance (0..1) of the rating request; 0 once answered or refused for good.</summary>
	public float RatingPopupPercentage
	{
		get
		{
			string stored = GetKeyPairConfig(KEY_RATING_POPUP);
			return stored == null ? DEFAULT_RATING_POPUP : float.Parse(stored, CultureInfo.InvariantCulture);
		}
		set { AddKeyPairConfig(KEY_RATING_POPUP, value.ToString(CultureInfo.InvariantCulture)); }
	}

	private int GetInt(string key)
	{
		string stored = GetKeyPairConfig(key);
		return stored == null ? 0 : int.Parse(stored);
	}
	#endregion

	#region social
	public SocialProfile SocialProfile
	{
		get
		{
			if (socialProfile == null)
				socialProfile = new SocialProfile(this);
			return socialProfile;
		}
	}
	#endregion

	#region PVP
	/// <summary>This player's side of the coming PVP battle.</summary>
	public PvpProfile PvpProfile
	{
		get
		{
			if (pvpProfile == null)
				ReloadPVPProfile();
			return pvpProfile;
		}
	}

	/// <summary>
	/// The opponent's side: named after the other player of the PVP room, or, without one (fake
	/// PVP), after a made-up friend code.
	/// </summary>
	public PvpProfile EnemyProfile
	{
		get
		{
			string opponent = Manager.PhotonNetworkManager.GetOpponentName();
			if (enemyProfile == null || (opponent != null && opponent != enemyProfile.PlayerName))
				enemyProfile = new PvpProfile(opponent ?? UniqueIdentifier.GetUniqueIdByCombine());
			return enemyProfile;
		}
	}

	/// <summary>Fresh profiles for both sides before a PVP battle.</summary>
	public void ReloadPVPProfile()
	{
		pvpProfile = new PvpProfile(Manager.NetworkEventManager.PlayerName);
		enemyProfile = null;
	}

	public void SavePVPRecord(PlayerWinLose result)
	{
		string key;
		switch (result)
		{
			case PlayerWinLose.Win: key = KEY_PVP_WIN; break;
			case PlayerWinLose.Lose: key = KEY_PVP_LOSE; break;
			case PlayerWinLose.Draw: key = KEY_PVP_DRAW; break;
			default: return;
		}
		AddKeyPairConfig(key, (GetInt(key) + 1).ToString());
	}

	/// <summary>Whether the selected hero has the energy points a PVP battle takes.</summary>
	public bool EnoughPvpPoint()
	{
		return Manager.EnergyControl.GetEPProfile(GetSelectedHero()).Energy >= PvpPointCost();
	}

	/// <summary>Takes the energy points a PVP battle costs from the selected hero (saved).</summary>
	public void DeductPvpPoint()
	{
		Manager.EnergyControl.GetEPProfile(GetSelectedHero()).Energy -= PvpPointCost();
	}

	private int PvpPointCost()
	{
		Definition pvpSetting = Manager.GameConfig.GetDefinitionByInternalKey(KEY_PVP_SETTING);
		string costEP = pvpSetting == null ? null : pvpSetting.GetAttributeValue("costEP");
		return costEP == null ? 0 : Mathf.Abs(int.Parse(costEP));
	}
	#endregion
}
