/*
 * Exercises the shop popup, the gems-to-coins transfer, paid and unpaid purchases, store messages
 * and the free gems button, all reached from the upgrade menu. Open sets coins and gems on P and
 * loads the upgrade menu; OpenShop and OpenTransfer assert that a button click landed and then
 * step 15 frames so the popup is up. BuyPaid sets the store to answer paid for a single click and
 * resets it in a finally block, so later purchases get the unpaid answer again. Checks made after
 * Relaunch show that credited money was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Muneris.PushNotification;
using Muneris.VirtualStore;
using UnityEngine;
using Xunit;

// The shop, the gem-to-coin transfer, in-app purchases, store credits and ads.
public class ShopTests : GameTest
{
	// The upgrade menu (it has the shop's BuyButtons) with this money.
	void Open(int coins, int gems)
	{
		StartGame();
		P.Coins = coins;
		P.Gems = gems;
		Load(Scene.UpgradeMenu, 2);
	}

	/// <summary>
	/// Null once the shop popup has closed, which the close checks rely on.
	/// </summary>
	static ShopPopup Shop { get { return (ShopPopup)UnityEngine.Object.FindObjectOfType(typeof(ShopPopup)); } }

	static ShopPackage[] Listed { get { return GameObject.Find("PackageTable").GetComponentsInChildren<ShopPackage>(); } }

	// The quantities the shop lists, in order.
	static string[] Quantities { get { return Listed.Select(Quantity).OrderBy(q => q).ToArray(); } }

	/// <summary>
	/// Reads the Quantity label under a package.
	/// </summary>
	static string Quantity(ShopPackage package) { return package.transform.Find("Quantity").GetComponent<UILabel>().text; }

	/// <summary>
	/// Clip name of the first AudioSource on the audio manager; opening the shop swaps it, and
	/// closing restores it.
	/// </summary>
	static string Music { get { return Manager.Audio.GetComponents<AudioSource>()[0].clip.name; } }

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	void OpenShop(string buyButton)
	{
		Assert.True(Click(buyButton));
		Step(15);
	}

	// The transfer popup, opened from the upgrade menu with this money.
	void OpenTransfer(int coins, int gems)
	{
		Open(coins, gems);
		Assert.True(Click("GemsToCoinsButton"));
		Step(15);
	}

	// Buys the package with the store answering paid.
	void BuyPaid(ShopPackage package)
	{
		try
		{
			// Answering paid only around the click keeps the switch out of later purchases and
			// tests, even when the click assert throws.
			VirtualStore.AnswerPaidForTests(true);
			Assert.True(Click(package.gameObject));
		}
		finally { VirtualStore.AnswerPaidForTests(false); }
	}

	[Fact]
	public void BuyButtonsOpenTheirShopWithItsMusicAndCloseRestoresMusic()
	{
		Open(0, 0);
		Assert.Equal("bgm_upgrade", Music);
		OpenShop("BuyGemsButton");
		// Quantities are sorted as strings, so the order is lexical: 10 before 60, and 1000 before
		// 6000.
		Assert.Equal(new[] { "10", "60" }, Quantities);
		ShopPackage gems10 = Listed.First(p => Quantity(p) == "10");
		Assert.Equal("US$0.99", gems10.transform.Find("Price").GetComponent<UILabel>().text);
		Assert.Equal("icon_gems", gems10.transform.Find("UnitIcon").GetComponent<UISprite>().spriteName);
		Assert.Equal("bgm_shop", Music);

		Assert.True(Click("ShopCloseButton"));
		Step(15);
		Assert.Null(Shop);
		Assert.Equal("bgm_upgrade", Music);

		OpenShop("BuyCoinsButton");
		Assert.Equal(new[] { "1000", "6000" }, Quantities);

		// Set to react on release, the close button waits for the finger to lift.
		GameObject close = GameObject.Find("ShopCloseButton");
		close.GetComponent<ButtonTransponder>().trigger = ButtonTransponder.ButtonAction.onRelease;
		// A press alone leaves the shop open; only the release closes it.
		close.SendMessage("OnPress", true);
		Step(15);
		Assert.NotNull(Shop);
		close.SendMessage("OnPress", false);
		Step(15);
		Assert.Null(Shop);
		AssertNoScriptErrors();
	}

	[Fact]
	public void LimitedOfferShowsOnlyWithinItsRetentionPeriod()
	{
		Open(0, 0);
		OpenShop("BuyGemsButton");
		// The offer sits in its own slot outside PackageTable, with a 48 hour label while it
		// lasts.
		ShopPackage offer = GameObject.Find("SpecialPackageSlot").GetComponentInChildren<ShopPackage>();
		Assert.Equal("2000 + 20", offer.transform.Find("Quantity").GetComponent<UILabel>().text);
		Assert.Equal("48h", Label("TimeLabel"));
		// The coin info appears only once the offer is gone.
		Assert.Null(GameObject.Find("ShopCoinInfo"));

		// installed 49 hours ago: the offer is over
		PlayerPrefs.SetString("InstallTime", DateTime.Now.ToUniversalTime().AddHours(-49).Ticks.ToString());
		// Relaunch lets the earlier install time take effect before the shop is opened again.
		Relaunch();
		Load(Scene.UpgradeMenu, 2);
		OpenShop("BuyGemsButton");
		Assert.Null(GameObject.Find("SpecialPackageSlot").GetComponentInChildren<ShopPackage>());
		Assert.Null(GameObject.Find("TimeLabel"));
		Assert.NotNull(GameObject.Find("ShopCoinInfo"));
	}

	[Fact]
	public void UnpaidPurchaseShowsLoadingThenFailureAndCreditsNothing()
	{
		Open(0, 0);
		OpenShop("BuyGemsButton");
		// The click's log must name gems_10, showing that the store was asked for the 10-gem
		// package.
		string log = Log(() => HostApp.Click(Listed.First(p => Quantity(p) == "10").gameObject));
		// the loading popup was shown and is hidden again; the store was asked
		Assert.NotNull(GameObject.Find("LoadingIAP(Clone)"));
		Assert.Contains("Muneris VirtualStore: purchase gems_10", log);
		// Two steps later the loading popup is gone and the failure message names the product.
		Step(2);
		Assert.Null(GameObject.Find("LoadingIAP(Clone)"));
		Assert.Equal("Failed", Label("Title"));
		Assert.Equal("The purchase of gems_10 did not go through on Google Play.", Label("Message"));
		// An unpaid answer credits nothing and records no paid total.
		Assert.Equal(0, P.Gems);
		Assert.Null(Manager.UserProfileManager.GetKeyPairConfig("PaidMoneyTotal"));
		AssertNoScriptErrors();
	}

	[Fact]
	public void UnpaidPurchaseOnAnotherStoreShowsNoFailurePopup()
	{
		Open(0, 0);
		OpenShop("BuyGemsButton");
		try
		{
			// The store name is changed only around the click and restored in finally; on this
			// store an unpaid answer leaves just the shop on top.
			Manager.CurrentStore = "ITunes";
			Assert.True(Click(Listed[0].gameObject));
		}
		finally { Manager.CurrentStore = "Google"; }
		Assert.Equal(1, Manager.PopupManager.NumOfPopupOnTop());
		Assert.NotNull(Shop);
	}

	[Fact]
	public void PaidPurchaseCreditsGemsSavesAndKeepsPaidTotal()
	{
		// Starting from 3 gems, buying 60 gives 63 and a paid total of 4.99; the 10-gem buy at
		// 0.99 then gives 73 gems and 5.98.
		Open(0, 3);
		OpenShop("BuyGemsButton");
		BuyPaid(Listed.First(p => Quantity(p) == "60"));
		Assert.Null(GameObject.Find("LoadingIAP(Clone)"));
		Assert.Equal(63, P.Gems);
		Assert.Equal("Success", Label("Title"));
		Assert.Equal("You received 60 gems. Thank you!", Label("Message"));
		// Compared to 3 decimal places, since the total is parsed from a saved string.
		Assert.Equal(4.99f, float.Parse(Manager.UserProfileManager.GetKeyPairConfig("PaidMoneyTotal")), 3);

		Assert.True(Click("OKButton"));
		BuyPaid(Listed.First(p => Quantity(p) == "10"));
		Assert.Equal(73, P.Gems);
		Assert.Equal(5.98f, float.Parse(Manager.UserProfileManager.GetKeyPairConfig("PaidMoneyTotal")), 3);

		Relaunch();
		Assert.Equal(73, P.Gems);
		AssertNoScriptErrors();
	}

	[Fact]
	public void PaidLimitedOfferCreditsCoinsAndGems()
	{
		// The offer credits both currencies: 100 + 2000 coins, plus 20 gems.
		Open(100, 0);
		OpenShop("BuyGemsButton");
		BuyPaid(GameObject.Find("SpecialPackageSlot").GetComponentInChildren<ShopPackage>());
		Assert.Equal(2100, P.Coins);
		Assert.Equal(20, P.Gems);
		Assert.Equal("You received 2000 coins and 20 gems. Thank you!", Label("Message"));
	}

	[Fact]
	public void TransferTurnsGemsIntoCoinsAndGreysWhatCannotBePaid()
	{
		// With 15 gems, one transfer costs 1 gem for 100 coins; x10 costs 10 gems for 1000 coins,
		// leaving 4 gems and 1100 coins.
		OpenTransfer(0, 15);
		Assert.Equal("Gems to coins", Label("TransferTitle"));
		Assert.Equal("15", Label("CurrentGems"));

		Assert.True(Click("TransferButton"));
		Assert.Equal(14, P.Gems);
		Assert.Equal(100, P.Coins);
		Assert.Equal("14", Label("CurrentGems"));
		Assert.Equal("100", Label("CurrentCoins"));
		Assert.Equal("- 1", Label("GemEffect"));
		Assert.Equal("+ 100", Label("CoinEffect"));
		Assert.Equal("14", Label("GemText"));          // the menu's counters
		Assert.Equal("100", Label("CoinText"));

		Assert.True(Click("TransferX10Button"));
		Assert.Equal(4, P.Gems);
		Assert.Equal(1100, P.Coins);
		Assert.Equal("x 1000", Label("TransferCoins"));
		// With 4 gems left the x10 button is grey, while the single transfer stays white.
		Assert.Equal(Color.gray, Find<UIImageButton>("TransferX10Button").target.color);
		Assert.Equal(Color.white, Find<UIImageButton>("TransferButton").target.color);

		// 4 gems: ten cannot be paid
		Click("TransferX10Button");
		// The greyed click changes neither balance.
		Assert.Equal(4, P.Gems);
		Assert.Equal(1100, P.Coins);

		Relaunch();
		Assert.Equal(4, P.Gems);
		Assert.Equal(1100, P.Coins);
		AssertNoScriptErrors();
	}

	[Fact]
	public void TransferGetGemsButtonOpensTheGemShopOnceHidden()
	{
		OpenTransfer(0, 0);
		// With no gems, Get Gems closes the transfer popup and opens the gem shop.
		Assert.True(Click("GetGemsButton"));
		Step(15);
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(TransferPopup)));
		Assert.NotNull(Shop);
		Assert.Equal(new[] { "10", "60" }, Quantities);
	}

	[Fact]
	public void StoreGemsAndCoinsAreCreditedOnceOnTheNextScreen()
	{
		StartGame();
		// Bundles delivered before any menu loads are held back: the gems show in CachedGems but
		// not yet on P, and the cookies bundle later credits coins.
		Muneris.Muneris.Deliver(new ProductMessage("reward", "A gift!", new List<ProductPackageBundle> {
			new ProductPackageBundle(new Product("gems"), 5) }));
		Muneris.Muneris.Deliver(new ProductMessage("reward", "Coins!", new List<ProductPackageBundle> {
			new ProductPackageBundle(new Product("cookies"), 300) }));
		// a purchase's own message is not a credit
		Muneris.Muneris.Deliver(new ProductMessage("iap", "paid", new List<ProductPackageBundle> {
			new ProductPackageBundle(new Product("gems"), 99) }));
		Assert.Equal(5, Manager.UserProfileManager.CachedGems);
		Assert.Equal(0, P.Gems);

		// Loading the menu credits and announces one message at a time, gems first; the coins
		// arrive only after OK.
		Load(Scene.UpgradeMenu, 2);
		Assert.Equal(5, P.Gems);
		Assert.Equal("A gift!\nYou received 5 gems.", Label("Message"));
		Assert.Equal(0, P.Coins);
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.Equal(300, P.Coins);
		Assert.Equal("Coins!\nYou received 300 coins.", Label("Message"));
		Assert.True(Click("OKButton"));
		Step(2);
		Assert.False(Manager.PopupManager.IsShowing);

		// After Relaunch nothing is credited twice and no popup returns.
		Relaunch();
		Load(Scene.UpgradeMenu, 2);
		Assert.Equal(5, P.Gems);
		Assert.Equal(300, P.Coins);
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void StoreTextMessageShowsOnce()
	{
		StartGame();
		Muneris.Muneris.Deliver(new TextMessage("Happy holidays"));
		Load(Scene.UpgradeMenu, 2);
		Assert.Equal("Happy holidays", Label("Message"));
		Assert.True(Click("OKButton"));
		// Leaving and reopening the menu must not show the text again.
		Load(Scene.SelectionMenu, 2);
		Load(Scene.UpgradeMenu, 2);
		Assert.False(Manager.PopupManager.IsShowing);
	}

	[Fact]
	public void FreeGemsIsHiddenWithoutOffersAndItsRequestReachesTheLog()
	{
		Open(0, 0);
		OpenShop("BuyGemsButton");
		// Without offers, the free gems icon and label are disabled and the click is not taken,
		// yet FreeGemPressed called directly still logs an offers request.
		Assert.False(Find<UISprite>("FreeGemsIcon").enabled);
		Assert.False(Find<UISprite>("FreeGemsLabel").enabled);
		Assert.False(Click("FreeGemsButton"));
		Assert.Contains("Muneris AppEvent: offers", Log(() => Shop.FreeGemPressed()));
	}
}
