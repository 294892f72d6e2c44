/*
 * Builds the shop's purchase list. SetupPopUp fills packageTable with one ShopPackage per gem
 * package ID from Manager.PackageConfig. It also places a limited-time special package in its own
 * slot while one is still within its retention period, and hides coinInfo in that case.
 * SetupPackage is public and takes a BuyUnit, so the list can be rebuilt for coins. FinishShow
 * swaps in the shop's own background music, and FinishHide plays the previous track again as the
 * object is destroyed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shop popup.
/// Incharge of displaying gems and coins purchase options.
/// Usually for Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
/// </summary>
public class ShopPopup : PopupController {

	#region Town Current Shop Configuration
	[SerializeField]
	UISprite	screenPlane;
	[SerializeField]
	UISprite	freeCoinsBtn;
	[SerializeField]
	UISprite	freeCoinsLable;
	[SerializeField]
	UILabel		message;
	[SerializeField]
	TweenScaleWithBounce	animationObject;
	[SerializeField]
	UITable		packageTable;
	[SerializeField]
	ShopPackage	shopPackage;
	[SerializeField]
	AudioClip	audioClip;
	[SerializeField]
	SpecialPackageSlot		spPackageSlot;
	[SerializeField]
	Transform	coinInfo;



	AudioSource		playingClip;
	#endregion

	#region Transfer Code
	int transferCoinsNum = 1;
	int transferRate = 100;

	#endregion



	public override PopupType GetPopupType() {
		return PopupType.Shop;
	}
	
	void Update() {
		// Escape is handled only on Android, where it reports the back button, and it goes through
		// ClosePressed.
		if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyUp(KeyCode.Escape)) {
				ClosePressed();
			}
		}
		
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		// The Definition is ignored, and the shop is set up from configuration alone.
		SetupPopUp(pHandler, null, null);
	}

	public override void SetupPopUp(PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;


		#region Setup Package
		SetupPackage(BuyUnit.Gems);
		if (SetupSpecialPackage(PackageConfiguration.PackageType.LimitedTime)) {
			coinInfo.gameObject.SetActive(false);
		}
		#endregion

		isReady = true;
	}



	public void SetupPackage(BuyUnit pUnit) {
		// remove all childrens under packageTable
		packageTable.children.ForEach((child) => {
			Destroy(child.gameObject);
		});

		ShopPackage package;
		List<string> packageList = new List<string>();
		Debug.Log("ShopPopup : SetupPackage - " + pUnit);

		// get current package list
		System.Collections.ArrayList list;
		if (pUnit == BuyUnit.Gems) {
			list = Manager.PackageConfig.GetGemPackageList();
		}
		else {
			list = Manager.PackageConfig.GetCoinPackageList();
		}
		Debug.Log("ShopPopup : packageList Count - " + packageList.Count);
		// Each entry is cast to Definition and only its Key is kept, as the package ID.
		foreach (Definition item in list) {
			packageList.Add(item.Key);
			Debug.Log("ShopPackage - " + packageList[packageList.Count -1]);
		}

		// setup all package in list
		foreach (string packageId in packageList) {
			package = (ShopPackage)Instantiate(shopPackage);

			Transform t = package.gameObject.transform;
			t.parent		= packageTable.transform;
			t.localScale	= Vector3.one;
			t.localPosition = Vector3.zero;
			package.SetupPackage(packageId);
		}
		Debug.Log(">> M2.HasOffers = " + Manager.M3Wrapper.HasOffers());
		// Without offers, the free-coins sprite and label are hidden and the collider on the
		// button's parent is disabled, so the hidden button cannot be tapped.
		if (!Manager.M3Wrapper.HasOffers() ) {
			freeCoinsBtn.enabled = false;
			freeCoinsLable.enabled = false;
			freeCoinsBtn.transform.parent.collider.enabled = false;

		}
		packageTable.Reposition();
	}

	public bool SetupSpecialPackage(PackageConfiguration.PackageType packageType) {
		System.Collections.ArrayList spList = Manager.PackageConfig.GetPackageListByType(packageType);
		Debug.Log("SetupSpecialPackage " + packageType + " Count:" + spList.Count);

		if (spList.Count < 1) {
			return false;
		}

		// Only LimitedTime packages are placed; any other type with entries still returns false.
		if (packageType == PackageConfiguration.PackageType.LimitedTime) {
			double installedHours = Manager.InstalledTimeSpan.TotalHours; 
			foreach (Definition item in spList) {
				Debug.Log("ShopPackage - " + item.Key);
				int packageRetentionHours = int.Parse(item.GetAttributeValue("retentionPeriod"));
				Debug.Log(packageRetentionHours + " : " + installedHours);

				// A package is offered while the hours since install are below its
				// retentionPeriod. For example, with a retentionPeriod of 72 and 50.5 hours
				// installed, it is shown. The first such package in list order wins, and the
				// method returns true.
				if (packageRetentionHours > installedHours) {
					spPackageSlot.SetupSpecialPackage((ShopPackage)Instantiate(shopPackage), item);
					return true;
				}
			}
			// When every limited-time package is past its period, the slot's children are
			// deactivated and the method returns false.
			Radical.DeactivateChildren(spPackageSlot);
		}

		return false;
	}

	public override void Show() {
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;
		
		isShowing = true;
		isReady = false;
		
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnShowAnimationEnd";
			animationObject.reverseTween = false;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else {
			OnShowAnimationEnd();
		}
	}
	
	public override void Hide() {
		screenPlane.enabled = false;
		
		isReady = false;
		
		if (animationObject) {
			animationObject.eventReceiver = gameObject;
			animationObject.callWhenFinished = "OnHideAnimationEnd";
			animationObject.reverseTween = true;
			animationObject.Reset();
			animationObject.enabled = true;
		}
		else {
			OnHideAnimationEnd();
		}
	}
	
	public override void FinishShow() {
		screenPlane.enabled = true;

		base.FinishShow();

		if (audioClip) {
			// After the swap, audioClip holds the track that was playing before, and FinishHide
			// plays it again.
			AudioClip playingAudioClip = Manager.Audio.SoundControl.BgmSound;
			Manager.Audio.PlayBackgroundMusic(audioClip);
			audioClip = playingAudioClip;
		}
	}
	
	public override void FinishHide() {
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		
		// Destroy is deferred to the end of the frame, so the music restore below still runs.
		Destroy(gameObject);

		if (audioClip) {
			Manager.Audio.PlayBackgroundMusic(audioClip);
		}
	}

	public void FreeGemPressed () {
		Debug.Log("on FreeGemPressed!!!");
		Manager.M3Wrapper.ShowOffers();
	}


}
