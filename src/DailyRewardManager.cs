using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The daily reward: due once per calendar day of play. The gifts of the days in a row come from
/// the gift data records DailyReward1, DailyReward2, ... (the run starts again after the last one,
/// and after a day without play). A gift gives its "Cookies" (coins), "Gems", "EP" (energy) and the
/// items of its "ItemGift" child to the selected hero.
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
	public const string KEY_LAST_REWARD_DATE = "DailyRewardDate";
	public const string KEY_REWARD_DAY = "DailyRewardDay";
	public const string GIFT_KEY_PREFIX = "DailyReward";
	private const string DATE_FORMAT = "yyyy-MM-dd";
	// Energy that does not fit under the capacity turns into coins at this rate.
	private const int COINS_PER_EXTRA_EP = 20;

	// The daily gift shown and waiting for the popup's confirm.
	private Definition pendingGift;

	public bool HasDailyReward()
	{
		return Manager.UserProfileManager.GetKeyPairConfig(KEY_LAST_REWARD_DATE) != DateTime.Now.ToString(DATE_FORMAT);
	}

	/// <summary>Shows today's gift; it is given when the popup is confirmed.</summary>
	public void ShowDailyRewardPopup()
	{
		if (!HasDailyReward())
			return;
		Definition gift = Manager.GiftConfig.GetDefinitionByInternalKey(GIFT_KEY_PREFIX + NextRewardDay());
		if (gift == null)
			return;
		pendingGift = gift;

		Localization loc = Localization.instance;
		Hashtable obj = new Hashtable();
		obj.Add("PopupIcon", "icon_caution");
		obj.Add("Title", loc.Get("txt_DailyRewardTitle"));
		obj.Add("Message", loc.Get("txt_DailyRewardMsg"));
		obj.Add("OKButtonLabel", loc.Get("txt_OK"));
		obj.Add("OKButtonPosition", "245,0");
		obj.Add("CloseButtonVisible", "false");
		obj.Add("CancelButtonVisible", "false");
		obj.Add(RewardPopup.KEY_REWARDED_ITEM, RewardList(gift));

		Definition msgDef = new Definition(((int)PopupHandleKey.ReceiveReward).ToString());
		msgDef.AttributeMap = obj;
		Manager.PopupManager.ShowPopup(RewardPopupHandler, msgDef);
	}

	/// <summary>
	/// Answer of the reward popups: the confirm of a daily reward popup gives its gift and marks
	/// today as rewarded. The friend page gives its gift before showing the popup, so nothing is
	/// pending then.
	/// </summary>
	public void RewardPopupHandler(PopupResponse response)
	{
		if (response != PopupResponse.Confirm || pendingGift == null)
			return;
		Definition gift = pendingGift;
		pendingGift = null;
		UserProfileManager upm = Manager.UserProfileManager;
		upm.AddKeyPairConfig(KEY_REWARD_DAY, NextRewardDay().ToString());
		upm.AddKeyPairConfig(KEY_LAST_REWARD_DATE, DateTime.Now.ToString(DATE_FORMAT));
		DeliveryAward(gift);
	}

	/// <summary>
	/// Gives the gift to the selected hero and saves it. Energy over the capacity becomes 20 coins
	/// a point, added with the gift's coins (as FriendPagePanel.ShowRewardPopup shows it).
	/// </summary>
	public void DeliveryAward(Definition gift)
	{
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		int extraCoins = 0;

		if (gift.AttributeMap.ContainsKey("EP"))
		{
			int ep = Mathf.Abs(int.Parse(gift.GetAttributeValue("EP")));
			int overflow = EnergyOverflow(ep);
			extraCoins = overflow * COINS_PER_EXTRA_EP;
			Manager.EnergyControl.GetEPProfile(profile.HeroKey).Energy += ep - overflow;
		}
		if (gift.AttributeMap.ContainsKey("Cookies"))
		{
			profile.Coins += int.Parse(gift.GetAttributeValue("Cookies")) + extraCoins;
		}
		if (gift.AttributeMap.ContainsKey("Gems"))
		{
			profile.Gems += int.Parse(gift.GetAttributeValue("Gems"));
		}
		profile.SaveCoinsGem();

		Definition itemGift = (Definition)gift.ChildObjectMap["ItemGift"];
		if (itemGift != null)
		{
			foreach (string key in itemGift.AttributeMap.Keys)
			{
				int qty = int.Parse(itemGift.GetAttributeValue(key));
				if (profile.BeforeGameItemQty.ContainsKey(key))
					profile.BeforeGameItemQty[key] += qty;
				else if (profile.InGameItemQty.ContainsKey(key))
					profile.InGameItemQty[key] += qty;
				else
					profile.InGameItemQty.Add(key, qty);
			}
			profile.SaveBeforeGameItemQty();
			profile.SaveInGameQty();
		}
	}

	/// <summary>The day in the run of days that today's reward is for (1-based).</summary>
	private int NextRewardDay()
	{
		UserProfileManager upm = Manager.UserProfileManager;
		string last = upm.GetKeyPairConfig(KEY_LAST_REWARD_DATE);
		string day = upm.GetKeyPairConfig(KEY_REWARD_DAY);
		int next = 1;
		if (day != null && last == DateTime.Now.AddDays(-1).ToString(DATE_FORMAT))
			next = int.Parse(day) + 1;
		if (Manager.GiftConfig.GetDefinitionByInternalKey(GIFT_KEY_PREFIX + next) == null)
			next = 1;
		return next;
	}

	/// <summary>The part of a gift of ep energy that does not fit under the selected hero's capacity.</summary>
	private int EnergyOverflow(int ep)
	{
		EPProfile epProfile = Manager.EnergyControl.GetEPProfile(Manager.UserProfileManager.GetSelectedProfile().HeroKey);
		return Mathf.Max((int)epProfile.Energy + ep - epProfile.EnergyCapacity, 0);
	}

	/// <summary>
	/// The popup's reward list, "icon,amount;" per entry, as the friend page writes it: what
	/// DeliveryAward gives now (the energy that fits, the coins with the overflow's).
	/// </summary>
	private string RewardList(Definition gift)
	{
		string reward = string.Empty;
		int extraCoins = 0;
		if (gift.AttributeMap.ContainsKey("EP"))
		{
			int ep = Mathf.Abs(int.Parse(gift.GetAttributeValue("EP")));
			int overflow = EnergyOverflow(ep);
			extraCoins = overflow * COINS_PER_EXTRA_EP;
			reward += "icon_ep_82," + (ep - overflow) + ";";
		}
		if (gift.AttributeMap.ContainsKey("Cookies"))
			reward += "cookie_big," + (int.Parse(gift.GetAttributeValue("Cookies")) + extraCoins) + ";";
		if (gift.AttributeMap.ContainsKey("Gems"))
			reward += "icon_gems," + gift.GetAttributeValue("Gems") + ";";
		Definition itemGift = (Definition)gift.ChildObjectMap["ItemGift"];
		if (itemGift != null)
		{
			foreach (string key in itemGift.AttributeMap.Keys)
				reward += Manager.ItemConfig.GetDefinitionByInternalKey(key).GetAttributeValue("icon") + "," + itemGift.GetAttributeValue(key) + ";";
		}
		return reward;
	}
}
