using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Muneris;
using Muneris.AppEvent;
using Muneris.Common;
using Muneris.Takeover;
using Muneris.NativeUIView;
using Muneris.BannerAd;
using Muneris.VirtualStore;

using static Manager;

/// <summary>
/// M3 wrapper.
/// This is the main class of this example. This class initiates 
/// several M3 features as well as showing how to invoke them and
/// handling the result.
/// 
/// Note that the GUI part of this example is not necessary when 
/// you use this wrapper. This example purpose is to demonstrate the 
/// different features from the M3 API.
/// </summary>
public class M3Wrapper : MonoBehaviour {

	public const string featureAd = "featured";
	public const string customerSupport = "customersupport";
	public const string offers = "offers";
	public const string bannerAd = "adZone";
	public const string moreapps = "moreapps";
	public const string KEY_BANNER_URL = "url";
	public const string KEY_BANNER_IMG_URL = "imgUrl";

	public static bool isShowedTackover = false;

	public M3Callback callback;
	private List<Dictionary<string, string>> advBanner;

	/// <summary>
	/// Start this instance.
	/// In this function we tells M3 wrapper that we are going to use 
	/// the takeover and its UI as well as the banner ad.
	/// The M3Callback object is registered here to allow the wrapper to
	/// inform us any events such as an On Takeover Loaded.
	/// </summary>
	void Start () {
		Takeovers.ShowBuiltinUI = true;
		// Registers both the default banner and the one named by bannerAd, each at 320x50.
		BannerAds.RegisterBannerAd (BannerSize.Size320x50);
		BannerAds.RegisterBannerAd (bannerAd, BannerSize.Size320x50);
		// The callback must exist before LoadBannerAds, which reads callback.isLoadedBanner.
		// Calling the banner methods before Start has run would hit a null callback.
		this.callback = new M3Callback();
		Muneris.Muneris.AddCallback (this.callback);
		LoadBannerAds();
	}

	private bool showingFeatureTakeover = false;
	public bool ShowingFeatureTakeover {
		get{
			return this.showingFeatureTakeover;
		}
	}

	private MessagePopup loadingPopup;


	public void GetCreditsAndMessages()
	{
		// The text message waits while a gem credit popup is shown, so at most one popup opens per
		// call. Cached cookies are not checked here.
		if(!GetCredits())
		{
			GetTxtMsg();
		}
	}

	public bool GetCredits()
	{
		int cachedGems = Manager.UserProfileManager.CachedGems;
		if(cachedGems > 0)
		{
			// The cache is zeroed before crediting, so calling this again cannot credit the same
			// gems twice.
			Manager.UserProfileManager.CachedGems = 0;
			// A negative amount credits the player. TransferGemToCookie shows the sign rule: a
			// positive amount takes currency away and a negative one adds it.
			Manager.UpgradeManager.Purchase (BuyUnit.Gems, -cachedGems);

			Debug.Log ("+++++++++ Show Credit popup ++++++++++++");
			Debug.Log ("cachedCoins : " + cachedGems 
			           + " , CachedMsg : " + Manager.UserProfileManager.CachedMsg);
			Hashtable arguments = new Hashtable ();
			arguments.Add ("Title",Localization.instance.Get ("txt_IAPSuccessTitle"));
			arguments.Add ("Message",Manager.UserProfileManager.CachedMsg 
			               + "\n" + string.Format (Localization.instance.Get ("txt_ReceivedGems"),cachedGems));
			arguments.Add ("OKButtonLabel", Localization.instance.Get ("txt_OK"));
			arguments.Add ("PopupIcon", "icon_caution");
			// The popup definition key is the PopupType value written as a number string.
			string msgPopupKey = ((int)PopupType.Massage).ToString ();
			Definition msgDef = new Definition (msgPopupKey);
			msgDef.AttributeMap = arguments;
			Manager.PopupManager.ShowPopup (null, msgDef);
			return true;
		}

		return false;
	}

	public bool GetCookies()
	{
		int cachedCoins = Manager.UserProfileManager.CachedCookies;
		if(cachedCoins > 0)
		{
			Manager.UserProfileManager.CachedCookies = 0;
			Manager.UpgradeManager.Purchase (BuyUnit.Coins, -cachedCoins);
			
			Debug.Log ("+++++++++ Show Credit popup ++++++++++++");
			Debug.Log ("cachedCoins : " + cachedCoins 
			           + " , CachedMsg : " + Manager.UserProfileManager.CachedCookieMsg);
			Hashtable arguments = new Hashtable ();
			arguments.Add ("Title",Localization.instance.Get ("txt_IAPSuccessTitle"));
			arguments.Add ("Message",Manager.UserProfileManager.CachedCookieMsg 
			               + "\n" + string.Format (Localization.instance.Get ("txt_ReceivedCoins"),cachedCoins));
			arguments.Add ("OKButtonLabel", Localization.instance.Get ("txt_OK"));
			arguments.Add ("PopupIcon", "icon_caution");
			string msgPopupKey = ((int)PopupType.Massage).ToString ();
			Definition msgDef = new Definition (msgPopupKey);
			msgDef.AttributeMap = arguments;
			Manager.PopupManager.ShowPopup (null, msgDef);
			return true;
		}
		
		return false;
	}

	public void GetTxtMsg()
	{
		string msgStr = Manager.UserProfileManager.CachedTextMsg;
		if(msgStr != null && msgStr != string.Empty)
		{
			Hashtable arguments = new Hashtable ();
			arguments.Add ("Title",@" ");
			arguments.Add ("Message",msgStr);
			arguments.Add ("OKButtonLabel", Localization.instance.Get ("txt_OK"));
			string msgPopupKey = ((int)PopupType.Massage).ToString ();
			Definition msgDef = new Definition (msgPopupKey);
			msgDef.AttributeMap = arguments;
			Manager.PopupManager.ShowPopup (null, msgDef);
			// Cleared after showing, so each cached message is shown once.
			Manager.UserProfileManager.CachedTextMsg = string.Empty;
		}
	}

	public void LoadAdsWithScene(Scene targetScene)
	{
		// Only these four scenes check messages; any other scene does nothing.
		switch(targetScene)
		{	
			case Scene.Title:
			CheckMessages();
			break;
			
			case Scene.UserProfile:
			CheckMessages();
			break;
			
			case Scene.UpgradeMenu:
			CheckMessages();
			break;
				
			case Scene.Lobby:
			CheckMessages();
			break; 
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			// Runs only on resume (pause is false) and only in these four scenes.
			if( Manager.SceneManager.CurrentScene == Scene.Title ||
				Manager.SceneManager.CurrentScene == Scene.Option || 
				Manager.SceneManager.CurrentScene == Scene.UserProfile||
				Manager.SceneManager.CurrentScene == Scene.MapSelection)
			{
				// 30% show feature Ad when resume play
				if(UnityEngine.Random.Range(0f , 10f) > 7f)
				{
					Debug.Log("[On Application Pause] - Feature Ad");
					LoadFeaturedAds();
				}
			}
		}
	}

	/// <summary>
	/// Report the specified eventName to Muneris server.
	public static void Report(string eventName){
		Debug.Log ("M3Wrapper.Report - " + eventName);
		AppEvents.Report (eventName);
	}

	public static void Report(string eventName, Hashtable @params){
		AppEvents.Report (eventName, @params);
	}

	/// this function will complete an action which was tracked with a 
	/// custom event on Muneris Dashboard in the Action section.
	public void CompleteAction(string actionName){
		// The PlayerPrefs key makes each action report only once for as long as PlayerPrefs keeps
		// it, across sessions too.
		if(!PlayerPrefs.HasKey(actionName))
		{
			PlayerPrefs.SetInt(actionName , 1);
			
			Debug.Log(">>>> ||| PPA: "+actionName);
			AppEvents.Report(actionName);
		}
	}
	/// <summary> check Messages Cookies and Gems
	/// this function will get msg 
	/// </summary>
	public void CheckMessages(){
		GetCreditsAndMessages();
	}
	
	public Dictionary<string, string> GetAdvBanner(){
		if(this.advBanner != null && this.advBanner.Count > 0){
			// The integer Range excludes its upper bound, so the index is always valid.
			int randomIndex = UnityEngine.Random.Range(0, advBanner.Count);
			return advBanner[randomIndex];
		}
		
		// Returns an empty dictionary, never null, when no banners are held.
		return new Dictionary<string, string>();
	}
	
	/// <summary>
	/// Determines if there is any offer for this user or not.
	/// </summary>
	/// <returns><c>true</c> if there is an offer; otherwise, <c>false</c>.</returns>
	public bool HasOffers(){
		Debug.Log (">>>>>> M3Wrapper: HasOffers");
		int? availableOfferCount = Muneris.Takeover.Takeovers.CheckAvailability(offers).AvailableCount;
		// A null count is treated the same as no offers.
		return availableOfferCount != null && availableOfferCount > 0;
	}
	
	/// <summary>
	/// Shows the offers.
	/// The offer tell us an event or an offer by sending the *offers* event 
	/// to Muneris server and let Muneris to response with an offer.
	/// </summary>
	public void ShowOffers(){
		Report(M3Wrapper.offers);
	}
	
	/// <summary>
	/// Loads the banner ads.
	/// this function will invoke the banner ad.
	/// When the banner is loaded, the APIOnBannerAdLoaded in 
	/// M3Callback is called to notify this class that the 
	/// banner ad is retrieved and loaded successfully.
	/// </summary>
	public void LoadBannerAds(){
		Debug.Log (">>>>> M3Wrapper: LoadBannerAds");
		// The banner event is sent only while no banner is loaded, so repeated calls do not
		// request another.
		if(!callback.isLoadedBanner)
			Report(M3Wrapper.bannerAd);
	}
	/// <summary>
	/// Removes the banner ad.
	/// </summary>
	public void RemoveBannerAds(){
		if(callback.BannerAdView != null){
			callback.BannerAdView.Remove();
			// Resetting the flag makes the next ShowBannerAds request a new banner instead of
			// showing the removed one.
			callback.isLoadedBanner = false;
		}
	}
	public void HideBannerAds(){

		Debug.Log (">>>>>> M3Wrapper: HideBannerAds");
		if (callback != null && callback.BannerAdView != null) {
			Debug.Log (">> call native method :  callback.BannerAdResponse.Hide()");
			callback.BannerAdView.Hide ();
		}

	}
	
	/// <summary>
	/// Shows the banner ads.
	/// this function will show the banner ad when the banner ad is loaded.
	/// (The APIOnBannerAdLoaded in M3Callback will be call when the 
	/// banner is loaded.)
	/// Otherwise it will call LoadBannerAds function for you.
	/// </summary>
	public void ShowBannerAds(){

		Debug.Log (">>>>>> M3Wrapper: ShowBannerAds");
		if(callback.isLoadedBanner)
		{
			if (callback != null && callback.BannerAdView != null) {
				Debug.Log (">> call native method :  callback.BannerAdResponse.Show()");
				callback.BannerAdView.Show (UIPosition.TOP_CENTER);
			}
		}
		else
		{
			LoadBannerAds();
		}
		

	}
	
	/// <summary>
	/// Loads the featured ads.
	/// To trigger this, you do not need to load a banner ad.
	/// You just need to send a featured ad event to Muneris
	/// server.
	/// </summary>
	public void LoadFeaturedAds(){
		Report(M3Wrapper.featureAd);
	}
	
	/// <summary>
	/// Determines whether there is a more apps available or not.
	/// </summary>
	/// <returns><c>true</c> if this instance has moreapps; otherwise, <c>false</c>.</returns>
	public bool HasMoreapps(){
		Debug.Log (">>>>>> M3Wrapper: HasMoreapps");
		int? availableMoreappsCount = Muneris.Takeover.Takeovers.CheckAvailability(moreapps).AvailableCount;
		return availableMoreappsCount != null && availableMoreappsCount > 0;
	}
	
	/// <summary>
	/// Shows the more apps.
	/// this function will send a more apps event to Muneris server 
	/// to request a more apps takeover we prepared for you.
	/// </summary>
	public void ShowMoreApps(){
		Report(M3Wrapper.moreapps);
	}
	
	/// <summary>
	/// Shows the customer support.
	/// this function will send a customer support event to Muneris server 
	/// to request a customer support takeover we prepared for you.
	/// </summary>
	public void ShowCustomerSupport(){
		Report(M3Wrapper.customerSupport);
	}
	
	public void LoadAdvBanner(){

	}
	
	/// <summary>
	/// This function is called by M3Wrapper when it send featured ad event to Muneris
	/// and it start procressing the takeover.
	/// In this example we use showingFeatureTakeover to keep track of the takeover status
	/// When the user is seeing the featured ads, we do not want to show a pop up else
	/// from our published to our user
	/// </summary>
	/// <param name="takeoverEvent">Takeover event.</param>
	public void OnTakeoverRequestStart(TakeoverEvent takeoverEvent){
		if(takeoverEvent.Event == M3Wrapper.featureAd)
			showingFeatureTakeover = false;
	}
	
	/// <summary>
	/// This function is invoked when the takeover is loaded.
	/// In this example we use showingFeatureTakeover to keep track of the takeover status
	/// When the user is seeing the featured ads, we do not want to show a pop up else
	/// from our published to our user
	/// </summary>
	/// <param name="takeoverEvent">Takeover event.</param>
	public void OnTakeoverLoaded(TakeoverEvent takeoverEvent){
		if(takeoverEvent.Event == M3Wrapper.featureAd)
			showingFeatureTakeover = true;
	}
	
	/// <summary>
	/// This function is called when the takeover is dismissed.
	/// In this example we use showingFeatureTakeover to keep track of the takeover status
	/// When the user is seeing the featured ads, we do not want to show a pop up else
	/// from our published to our user
	/// </summary>
	/// <param name="takeoverEvent">Takeover event.</param>
	public void OnTakeoverDismissed(TakeoverEvent takeoverEvent){
		if(takeoverEvent.Event == M3Wrapper.featureAd)
			showingFeatureTakeover = false;
	}

	/// <summary>
	/// in shop (MapSelection) scene
	/// user has a number of gem and want to exchange
	///  into numbers of cookie
	/// <summary>
	public void TransferGemToCookie(int gemNum)
	{
		Manager.UpgradeManager.Purchase(BuyUnit.Gems , gemNum);
		// The exchange rate is fixed at 100 coins per gem: spending 3 gems credits 300 coins.
		Manager.UpgradeManager.Purchase(BuyUnit.Coins , -(100 * gemNum));
	}
	
	public void PurchasePackage(string packageKey)
	{
		Debug.Log (">>>>>> M3Wrapper: PurchasePackage :" + packageKey);
		// get progress
		int currentStage = DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, 
		                          Manager.UserProfileManager.GetSelectedProfile().CurrentStage);



		Hashtable purchaseRequestArgs = new Hashtable ();
		purchaseRequestArgs.Add("ItemName", packageKey);
		purchaseRequestArgs.Add ("Stage",currentStage);
		purchaseRequestArgs.Add ("SelectedHero",Manager.UserProfileManager.GetSelectedProfile().HeroKey);
		purchaseRequestArgs.Add ("HeroLevel",Manager.UserProfileManager.GetSelectedProfile().HeroLevel);
		// The request is reported before the store is called, so it is logged even if the purchase
		// never returns.
		Report("[Shop] Buy package Request ", purchaseRequestArgs);

		Localization localization = Localization.instance;
		Hashtable msgArg = new Hashtable ();
		msgArg.Add("Message" , localization.Get("txt_LoadingIAP"));
		msgArg.Add("Title" , @" ");
		string havengamesPopupKey = ((int)PopupType.LoadingIAP).ToString ();
		Definition pmsgDef = new Definition (havengamesPopupKey);
		pmsgDef.AttributeMap = msgArg;
		// The loading popup is kept so the success, failure and cancel callbacks can hide it by
		// its showTicket. It must be shown before VirtualStore.Purchase starts.
		loadingPopup = (MessagePopup)Manager.PopupManager.ShowPopup (null, pmsgDef);

		VirtualStore.Purchase (packageKey);
	}
	
	public void onPurchaseSucceeded(string itemName)
	{
		Definition packageDef = PackageConfig.GetDefinitionByInternalKey(itemName);
		Dictionary<string , string> purchaseDetail = new Dictionary<string , string>();
		string price = packageDef.GetAttributeValue("price");
		purchaseDetail.Add("price" , price);

		// Enum.Parse and int.Parse throw if the package definition has a unitType that is not a
		// BuyUnit name or a quantity that is not a whole number.
		BuyUnit buyType = (BuyUnit)Enum.Parse(typeof(BuyUnit), packageDef.GetAttributeValue("unitType"));
		if(buyType == BuyUnit.Both)
		{
			int coinsN = int.Parse(packageDef.GetAttributeValue("qtyCoins"));
			int gemN = int.Parse(packageDef.GetAttributeValue("qtyGems"));

			purchaseDetail.Add("Cookies" , coinsN.ToString());
			purchaseDetail.Add("Gems", gemN.ToString());

		}else
		{
			string numOfCurrency = packageDef.GetAttributeValue("quantity");
			// coins
			if(buyType == BuyUnit.Coins)
			{
				purchaseDetail.Add("Cookies" , numOfCurrency);
			}else // gems
			{
				purchaseDetail.Add("Gems", numOfCurrency);
			}
		}

		onPurchaseSucceeded(itemName , purchaseDetail);
	}

	public void onPurchaseSucceeded(string itemName , Dictionary<string , string> purchaseDetail)
	{
		Localization localization = Localization.instance;
		// Any gems still waiting in the cache are dropped here, not credited, once a store
		// purchase succeeds.
		Manager.UserProfileManager.CachedGems = 0;
		Debug.Log (">>>> onPurchaseSucceeded: " + itemName);
		// PurchasePackage sets loadingPopup and nothing clears it, so the else branch only runs if
		// no purchase was started on this instance.
		if(loadingPopup != null)
		{
			Manager.PopupManager.HidePopup (loadingPopup.showTicket);
		}else
		{
			Manager.PopupManager.ForceHidePopup(PopupType.Massage);
		}

		// Calculate money paid by user
		string price = purchaseDetail["price"];
		string oldPaidMoneyStr = Manager.UserProfileManager.GetKeyPairConfig("PaidMoneyTotal");
		// A missing total starts from 0.
		float paidMoney = (oldPaidMoneyStr == null)? 0f : float.Parse(oldPaidMoneyStr);
		// remove $ sign
		paidMoney += float.Parse(price.Substring(3) );
		Manager.UserProfileManager.AddKeyPairConfig("PaidMoneyTotal" , paidMoney.ToString());

		// give a gift in callback
		string msg;
		// Both keys present credits both currencies. If neither is present, zero coins are
		// credited and the coins message is shown.
		if(purchaseDetail.ContainsKey("Cookies") && purchaseDetail.ContainsKey("Gems"))
		{
			int cookieN = int.Parse(purchaseDetail["Cookies"]);
			Manager.UpgradeManager.Purchase(BuyUnit.Coins , -cookieN);
			SaveEarnCashTotal(BuyUnit.Coins , cookieN);

			int gemN = int.Parse(purchaseDetail["Gems"]);
			Manager.UpgradeManager.Purchase(BuyUnit.Gems , -gemN);
			SaveEarnCashTotal(BuyUnit.Gems , gemN);

			msg = string.Format (localization.Get ("txt_IAPSuccessMsg3"), cookieN, gemN);
		}else
		{
			// track currency number by type
			
			BuyUnit buyType = BuyUnit.Coins;
			int currencyNum = 0;
			if(purchaseDetail.ContainsKey("Cookies"))
			{
				buyType = BuyUnit.Coins;
				currencyNum = int.Parse(purchaseDetail["Cookies"]);
			}else if(purchaseDetail.ContainsKey("Gems"))
			{
				buyType = BuyUnit.Gems;
				currencyNum = int.Parse(purchaseDetail["Gems"]);
			}
			
			Manager.UpgradeManager.Purchase(buyType , -currencyNum);
			SaveEarnCashTotal(buyType , currencyNum);
			
			
			if(BuyUnit.Coins == buyType)
			{
				msg = string.Format (localization.Get ("txt_IAPSuccessMsg2"), currencyNum);
			}else
			{
				msg = string.Format (localization.Get ("txt_IAPSuccessMsg"), currencyNum);
			}
		}

		int currentStage = DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, 
		                                               Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
		
		Hashtable args = new Hashtable ();
		args.Add ("ItemName",itemName);
		args.Add ("Stage",currentStage);
		args.Add ("SelectedHero",Manager.UserProfileManager.GetSelectedProfile().HeroKey);
		args.Add ("HeroLevel",Manager.UserProfileManager.GetSelectedProfile().HeroLevel);
		Report("[Shop] Buy package", args);

		// popup msg
		Hashtable arguments = new Hashtable ();
		arguments.Add ("Title",localization.Get ("txt_IAPSuccessTitle"));
		arguments.Add ("Message", msg);
		arguments.Add ("OKButtonLabel", localization.Get ("txt_OK"));
		arguments.Add("CloseButtonVisible" , "false");
		arguments.Add ("PopupIcon", "icon_caution");
		string msgPopupKey = ((int)PopupType.Massage).ToString ();
		Definition msgDef = new Definition (msgPopupKey);
		msgDef.AttributeMap = arguments;
		Manager.PopupManager.ShowPopup (null, msgDef);
	}

	/// <summary>
	///  calculate money earn by in game cash
	/// </summary>
	void SaveEarnCashTotal (BuyUnit type, int qty)
	{
		// Gems total under PaidMoneyEARNTotal and coins under PaidMoneyEARNCoinsTotal. The value
		// added is a currency count, not money, and a missing key starts from 0.
		string key =  "PaidMoneyEARNTotal";
		if(type == BuyUnit.Coins)
		{
			key =  "PaidMoneyEARNCoinsTotal";
		}
		string oldEarnCashStr = Manager.UserProfileManager.GetKeyPairConfig(key);
		float earnCash = (oldEarnCashStr == null)? 0f : float.Parse(oldEarnCashStr);
		earnCash += qty;
		Manager.UserProfileManager.AddKeyPairConfig(key , earnCash.ToString());
	}

	public void onPurchaseFailed(string itemName , string failReason)
	{
		Debug.Log (">>>> onPurchaseFailed: " + itemName + " fail Reason:" + failReason);
		if(loadingPopup != null)
		{
			Manager.PopupManager.HidePopup (loadingPopup.showTicket);
		}else
		{
			Manager.PopupManager.ForceHidePopup(PopupType.Massage);
		}

		int currentStage = DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, 
		                                               Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
		
		Hashtable args = new Hashtable ();
		args.Add ("ItemName",itemName);
		args.Add ("Stage",currentStage);
		args.Add ("SelectedHero",Manager.UserProfileManager.GetSelectedProfile().HeroKey);
		args.Add ("HeroLevel",Manager.UserProfileManager.GetSelectedProfile().HeroLevel);
		args.Add ("Reason",failReason);
		Report("[Shop] Buy package Fail", args);

		Localization localization = Localization.instance;
		string failMsg = string.Empty;
		// A failure popup is shown only for the Google store. Other stores still get the failure
		// report but no message.
		if(Manager.CurrentStore == Enum.GetName(typeof(Store) , Store.Google))
		{
			failMsg = string.Format (localization.Get ("txt_IAPFailedMsgGoogle"), itemName);
		}else
		{
			return;
		}

		
		Hashtable arguments = new Hashtable ();
		arguments.Add ("Title", localization.Get ("txt_IAPFailedTitle"));
		arguments.Add ("Message", failMsg);
		arguments.Add ("PopupIcon" , "caution_title");
		arguments.Add ("OKButtonLabel", localization.Get ("txt_OK"));
		string msgPopupKey = ((int)PopupType.Massage).ToString ();
		Definition msgDef = new Definition (msgPopupKey);
		msgDef.AttributeMap = arguments;
		Manager.PopupManager.ShowPopup (null, msgDef);

	}

	public void onPurchaseCancelled(string itemName)
	{
		if(loadingPopup != null)
		{
			Manager.PopupManager.HidePopup (loadingPopup.showTicket);
		}else
		{
			Manager.PopupManager.ForceHidePopup(PopupType.Massage);
		}
		int currentStage = DungeonConfig.GetStageLevel(Manager.UserProfileManager.GetSelectedProfile().CurrentDungeon, 
		                                               Manager.UserProfileManager.GetSelectedProfile().CurrentStage);
		
		Hashtable args = new Hashtable ();
		args.Add ("ItemName",itemName);
		args.Add ("Stage",currentStage);
		args.Add ("SelectedHero",Manager.UserProfileManager.GetSelectedProfile().HeroKey);
		args.Add ("HeroLevel",Manager.UserProfileManager.GetSelectedProfile().HeroLevel);
		// This reports through AppEvents directly, so unlike Report it writes no debug log line.
		Muneris.AppEvent.AppEvents.Report("[Shop] Buy package Cancel", args);

		
		Debug.Log (">>>> onPurchaseCancelled: " + itemName);
	}

}
