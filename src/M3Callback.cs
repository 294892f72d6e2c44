/*
 * Receives Muneris SDK callbacks for banner ads, incoming messages, virtual-store purchases and
 * takeovers. Most handlers only log. The ones that act keep the newest banner view and copy
 * message text into UserProfileManager's cached fields. They also add gifted gems and cookies to
 * the cached totals and pass purchase results, with price and quantities, to M3Wrapper.
 * ConflictResolution starts as Restore.
 */
using UnityEngine;
using System.Collections.Generic;

using Muneris;
using Muneris.BannerAd;
using Muneris.Takeover;
using Muneris.VirtualStore;
using Muneris.PushNotification;
using System;

public class M3Callback : IBannerAdCallback, IUntypedMessagecallback, ITextMessageCallback, ITakeoverCallback, IProductMessageCallback, IPushMessageCallback, IMunerisCallback, IPurchaseStatusCallback 
{
    public enum AppStateConflictResolution
    {
        Replace,
        Restore
    }
    
    //BannerAd Callback
    public BannerAdView BannerAdView			{ get; set; }
    /// <summary>
    /// Set true by OnBannerAdLoad; nothing here resets it.
    /// </summary>
    public Boolean isLoadedBanner = false;

    public M3Callback ()
	{
        this.ConflictResolution = AppStateConflictResolution.Restore; //set default to restore
	}

    public AppStateConflictResolution ConflictResolution { get; set; }

    public void OnBannerAdInit(BannerAdEvent bannerAdEvent)
    {

    }

    public void OnBannerAdLoad(BannerAdEvent bannerAdEvent, BannerAdResponse bannerAdResponse)
    {
		// The previous banner is removed before it is replaced, so only the newest view is kept.
		if (BannerAdView != null)
		{
			BannerAdView.Remove();
		}

        BannerAdView = bannerAdResponse.BannerAdView;

        isLoadedBanner = true;
    }

    public void OnBannerAdDismiss(BannerAdEvent bannerAdEvent)
    {

    }

    public void OnBannerAdFail(BannerAdEvent bannerAdEvent, BannerAdException e)
    {
        UnityEngine.Debug.Log("--->>>BannerAd Fail<<<---");
    }


    //PushMessage Callback
    public void OnPushMessageReceive(PushMessage pushMessage)
    {
        Debug.Log("+++++++++ PUSH MESSAGE RECIEVE ++++++++++++");
        // Push, untyped and text messages all write the same CachedTextMsg, so the last one to
        // arrive wins.
        Manager.UserProfileManager.CachedTextMsg = pushMessage.ToString();
    }

    public void OnUntypedMessageReceive(Muneris.Message message)
    {
        Debug.Log("+++++++++ UNTYPED MESSAGE RECIEVE ++++++++++++");
        Manager.UserProfileManager.CachedTextMsg = message.ToString();
    }

    public void OnTextMessageReceive(TextMessage textMessage)
    {
        Debug.Log("+++++++++ PUSH TEXT RECIEVE ++++++++++++");
        Manager.UserProfileManager.CachedTextMsg = textMessage.ToString();
    }

    public void OnProductMessageReceive(ProductMessage productMessages)
    {
        // Messages from the "iap" source are skipped. Product IDs are compared case-sensitively
        // here, unlike in OnProductPackagePurchase. Quantities add up: gem bundles of 10 and 5 add
        // 15 to CachedGems. The cached text comes from the last matching bundle.
        if (productMessages.Source != "iap")
        {
            foreach(ProductPackageBundle productPackageBundle in productMessages.ProductPackageBundles){
                if(productPackageBundle.Product.ProductId.Equals("gems")){
                    Manager.UserProfileManager.CachedMsg = productMessages.GetText(productMessages.Source);
                    Manager.UserProfileManager.CachedGems += productPackageBundle.Quantity.Value;
                }else if(productPackageBundle.Product.ProductId.Equals("cookies")){
                    Manager.UserProfileManager.CachedCookieMsg = productMessages.GetText(productMessages.Source);
                    Manager.UserProfileManager.CachedCookies += productPackageBundle.Quantity.Value;
                }
            }
        }
    }

    public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception)
    {
        // A null exception means success; any other value is a failure.
        if (exception == null)
        {
            Debug.Log(">>>>>> OnProductPurchaseComplete ++++++++++++");
            Debug.Log("Name: " + productPackage.Name);
            Debug.Log("ObjectId: " + productPackage.ObjectId);
            Debug.Log("PackageId: " + productPackage.PackageId);

            Dictionary<String, String> paramMap = new Dictionary<string, string>();
            paramMap.Add("price", productPackage.Price);

            // IDs are compared after ToUpper, so "cookies" and "COOKIES" both match. Bundles that
            // are neither cookies nor gems add nothing to the parameters.
            foreach(ProductPackageBundle productPackageBundle in productPackage.ProductPackageBundles){
                if(productPackageBundle.Product.ProductId.ToUpper() == "Cookies".ToUpper()){
                    paramMap.Add("Cookies", productPackageBundle.Quantity.ToString());
                }else if(productPackageBundle.Product.ProductId.ToUpper() == "Gems".ToUpper()){
                    paramMap.Add("Gems", productPackageBundle.Quantity.ToString());
                }
            }
            Manager.M3Wrapper.onPurchaseSucceeded(productPackage.PackageId, paramMap);
        } else {
            Debug.Log(">>>>>> OnProductPurchaseFail ++++++++++++");
            Debug.Log(exception.Message);
            // Only the exact message "Purchase cancelled" counts as a cancellation; any other
            // message is reported as a failure with its text.
            if(exception.Message.Equals("Purchase cancelled")){
                Manager.M3Wrapper.onPurchaseCancelled(productPackage.PackageId);
            }else{
                Manager.M3Wrapper.onPurchaseFailed(productPackage.PackageId, exception.Message);
            }
        }
    }

    public void OnProductPackageDefer(ProductPackage productPackage, VirtualStoreException exception)
    {
        if (exception == null)
        {
            Debug.Log(">>>>>> OnProductDeferComplete ++++++++++++");
        } else {
            Debug.Log(">>>>>> OnProductDeferFail ++++++++++++");
        }
    }

    /// <summary>
    /// Restore only logs; the restored packages are not applied here.
    /// </summary>
    public void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception)
    {
        if (exception == null)
        {
            Debug.Log(">>>>>> OnProductRestoreComplete ++++++++++++");
        } else {
            Debug.Log(">>>>>> OnProductRestoreFail ++++++++++++");
        }
    }

    //take over lifecycle
    public void OnTakeoverRequestStart(TakeoverEvent takeoverEvent) 
	{
		Debug.Log(">>>>>> OnTakeoverRequestStart ++++++++++++");
    }

    public void OnTakeoverLoaded(TakeoverEvent takeoverEvent) 
	{
		Debug.Log(">>>>>> OnTakeoverLoaded ++++++++++++");
    }

    public void OnTakeoverDismiss(TakeoverEvent takeoverEvent) 
	{
		Debug.Log(">>>>>> OnTakeoverDismiss ++++++++++++");
    }

    public void OnTakeoverFail(TakeoverEvent takeoverEvent, TakeoverException exception) 
	{
		Debug.Log(">>>>>> OnTakeoverFail ++++++++++++");
    }

    public void OnTakeoveRequestEnd(TakeoverEvent takeoverEvent) 
	{
		Debug.Log(">>>>>> OnTakeoveRequestEnd ++++++++++++");
    }
}
