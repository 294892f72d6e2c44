using UnityEngine;

/// <summary>
/// One row of the upgrade menu: name, level, the price of the next level in coins or gems, and the
/// lock state. A click upgrades through the UpgradeManager; when coins or gems are short the
/// warning popup shows, and its Confirm hands the unit to OnNotEnoughCash (the tab opens the shop).
/// </summary>
public class UpgradeButton : MonoBehaviour {

	private const string KEY_BUY_UNIT = "buyUnit";
	private const string KEY_UPGRADE_PRICE = "upgradePrice";
	private const string KEY_UNLOCK_LEVEL = "unlockLevel";
	private const string KEY_UNLOCK_PRICE = "unlockPrice";
	private const string MAX_PRICE = "Max";

	public delegate void NotEnoughCashHandler(BuyUnit unit);
	public NotEnoughCashHandler OnNotEnoughCash;

	[SerializeField] protected UILabel nameLabel;
	[SerializeField] protected UISprite icon;
	[SerializeField] protected UILabel buttonLabel;
	[SerializeField] protected UILabel levelLabel;
	[SerializeField] protected UILabel buyAmountLabel;
	[SerializeField] protected UISprite buyUnitSprite;
	[SerializeField] protected UISprite lockIcon;
	[SerializeField] protected UILabel lockLabel;

	// The tab host is the panel that owns the row (UITabHost requires a UIPanel).
	protected UITabHost tabHost;
	protected UIPanel buttonOwner;

	protected PurchaseType purchaseType;
	protected Configuration config;
	protected Definition def;
	// -1 while not owned; for items the owned quantity.
	protected int currentLevel;

	protected bool isLocked;
	protected bool isMaxLevel;
	protected bool notEnoughCash;

	protected BuyUnit buyUnit;
	protected int price;

	public PurchaseType Type { get { return purchaseType; } }
	public Definition Def { get { return def; } }
	public int CurrentLevel { get { return currentLevel; } }
	public bool IsLocked { get { return isLocked; } }

	public virtual void SetupButton(UIPanel buttonOwner, PurchaseType type, Configuration config, Definition def, int currentLevel) {
		this.buttonOwner = buttonOwner;
		this.tabHost = buttonOwner == null ? null : buttonOwner.GetComponent<UITabHost>();
		this.purchaseType = type;
		this.config = config;
		this.def = def;
		this.currentLevel = currentLevel;
	}

	/// <summary>
	/// Reads the lock state and the price of the next purchase: before the first unlock the
	/// definition's buyUnit and unlockPrice, once owned the current level's buyUnit and
	/// upgradePrice ("Max" at the top); items always cost the definition's upgradePrice.
	/// </summary>
	public virtual void RefreshButton() {
		UpgradeManager upgradeManager = Manager.UpgradeManager;
		UserProfile profile = Manager.UserProfileManager.GetSelectedProfile();
		Localization localization = Localization.instance;

		isMaxLevel = false;
		notEnoughCash = false;
		string buyUnitStr;
		string priceStr;
		if (purchaseType == PurchaseType.Item) {
			// Items without an unlockLevel are never locked, as in UpgradeManager.PurchaseItem.
			isLocked = def.GetAttributeValue(KEY_UNLOCK_LEVEL) != null && upgradeManager.IsLocked(purchaseType, def);
			buyUnitStr = def.GetAttributeValue(KEY_BUY_UNIT) ?? "0";
			priceStr = def.GetAttributeValue(KEY_UPGRADE_PRICE) ?? "0";
		} else {
			isLocked = upgradeManager.IsLocked(purchaseType, def);
			if (currentLevel == -1) {
				buyUnitStr = def.GetAttributeValue(KEY_BUY_UNIT) ?? "0";
				priceStr = def.GetAttributeValue(KEY_UNLOCK_PRICE) ?? "0";
			} else {
				ObjectLevelDefinition level = config.GetSpecificLevel(def.Key, currentLevel);
				buyUnitStr = level.GetAttributeValue(KEY_BUY_UNIT);
				priceStr = level.GetAttributeValue(KEY_UPGRADE_PRICE);
			}
			isMaxLevel = def.LevelArray.Count <= currentLevel || priceStr == null || priceStr == MAX_PRICE;
		}

		if (isMaxLevel) {
			price = 0;
		} else {
			buyUnit = (BuyUnit)System.Enum.Parse(typeof(BuyUnit), buyUnitStr == null ? "0" : buyUnitStr);
			price = int.Parse(priceStr);
			int cash = buyUnit == BuyUnit.Gems ? profile.Gems : profile.Coins;
			notEnoughCash = !isLocked && cash < price;
		}

		if (nameLabel != null) nameLabel.text = localization.Get(def.GetAttributeValue("nameKey"));
		if (icon != null) icon.spriteName = def.GetAttributeValue("icon");

		levelLabel.enabled = true;
		levelLabel.text = currentLevel == -1 ? " " : localization.Get("txt_Level") + " " + currentLevel;

		if (isLocked) {
			buttonLabel.text = localization.Get("txt_Locked");
		} else if (isMaxLevel) {
			buttonLabel.text = localization.Get("txt_Max");
		} else if (currentLevel == -1) {
			buttonLabel.text = localization.Get("txt_Unlock");
		} else {
			buttonLabel.text = localization.Get("txt_Upgrade");
		}

		buyUnitSprite.enabled = !isMaxLevel;
		buyUnitSprite.spriteName = buyUnit == BuyUnit.Gems ? "icon_gems" : "cookie_big";
		buyAmountLabel.text = isMaxLevel ? " " : price.ToString();
		buyAmountLabel.color = notEnoughCash ? Color.red : Color.white;

		if (lockIcon != null) lockIcon.enabled = isLocked;
		if (lockLabel != null) {
			lockLabel.text = isLocked ? localization.Get("txt_UnlockAtStage") + " " + upgradeManager.NextUnlockLevel(purchaseType, def) : " ";
		}
	}

	/// <summary>
	/// A short purchase goes to the warning first; anything else is tried.
	/// </summary>
	public void OnClick() {
		if (notEnoughCash) {
			ShowNotEnoughCash();
			return;
		}
		ClickUpgrade();
	}

	/// <summary>
	/// The UpgradeManager decides (lock, top level, balance); on success the row shows the new
	/// level, and a refusal for want of coins or gems shows the warning.
	/// </summary>
	public virtual void ClickUpgrade() {
		bool success = Manager.UpgradeManager.Upgrade(purchaseType, config, def.Key);
		if (success) {
			currentLevel = currentLevel == -1 ? 1 : currentLevel + 1;
		}
		RefreshButton();
		if (!success && notEnoughCash) {
			ShowNotEnoughCash();
		}
	}

	protected void ShowNotEnoughCash() {
		Manager.UpgradeManager.ShowWarningPopup(buyUnit, OnWarningPopupClose);
	}

	private void OnWarningPopupClose(PopupResponse response) {
		if (response == PopupResponse.Confirm && OnNotEnoughCash != null) {
			OnNotEnoughCash(buyUnit);
		}
	}
}
