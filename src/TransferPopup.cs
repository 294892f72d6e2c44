/*
 * Lets the player convert gems into cookies, shown from the profile's Coins, at a rate of 100 per
 * gem and one or ten gems per press. SetupPopUp caches the tweens and start positions of two
 * floating effect labels. RefreshTransferInfo then fills the balances and tints the two buttons by
 * whether the gem balance covers them. A transfer checks the balance, asks Manager.M3Wrapper to
 * convert, replays the "+" and "-" effect and refreshes. Choosing more gems closes this popup and
 * opens the shop after the hide finishes.
 */
using UnityEngine;

public class TransferPopup : PopupController {
	[SerializeField]
	UISprite		screenPlane;

	[SerializeField]
	UISprite		icon;
	[SerializeField]
	UILabel			title;
	[SerializeField]
	UILabel			message;
	[SerializeField]
	UISprite		image;
	[SerializeField]
	UILabel			imageText;
	[SerializeField]
	UILabel			okButtonLabel;
	[SerializeField]
	UILabel			cancelButtonLabel;
	[SerializeField]
	UIImageButton	okButton;
	[SerializeField]
	UIImageButton	cancelButton;
	[SerializeField]
	UIImageButton	closeButton;
	[SerializeField]
	UIImageButton	freeGemButton;
	[SerializeField]
	UISprite		okBtnGem;
	[SerializeField]
	UIImageButton	x10Button;
	[SerializeField]
	UILabel			x10ButtonLabel;
	[SerializeField]
	UISprite		x10Btngem;
	[SerializeField]
	TweenScaleWithBounce	animationObject;


	[SerializeField]
	UILabel			currentCookie;
	[SerializeField]
	UILabel			currentGems;
	[SerializeField]
	UILabel			transferCookie;
	[SerializeField]
	UILabel			transferGem;
	[SerializeField]
	UILabel			transferCookieEffect;
	[SerializeField]
	UILabel			transferGemEffect;
	
	Vector3			initCookiePos;
	Vector3			initGemPos;

	TweenPosition 	tweenTransferCookiePos;
	TweenPosition 	tweenTransferGemPos;
	TweenColor		tweenTransferCookieColor;
	TweenColor		tweenTransferGemColor;

	// For Parsing attr in Definition
	Definition		def;	
	
	Configuration	config;
	bool moreGemsPressed = false;
	/// <summary>
	/// This is the gem amount of the last transfer choice, 1 or 10, and it also drives the amounts
	/// shown by RefreshTransferInfo.
	/// </summary>
	int transferCookiesNum = 1;
	/// <summary>
	/// Cookies given per gem; the displayed and effect amounts are transferCookiesNum *
	/// transferRate.
	/// </summary>
	int transferRate = 100;



	public override PopupType GetPopupType() {
		return PopupType.Transfer;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;

		def = pDef;

		Localization localization = Localization.instance;

		title.text		= localization.Get("txt_TransferTitle");
		message.enabled = false; // force hide message

		// initial effect components
		tweenTransferCookiePos		= transferCookieEffect.GetComponent<TweenPosition>();
		tweenTransferCookieColor	= transferCookieEffect.GetComponent<TweenColor>();
		tweenTransferGemPos			= transferGemEffect.GetComponent<TweenPosition>();
		tweenTransferGemColor		= transferGemEffect.GetComponent<TweenColor>();

		// Start positions are captured before any transfer tween moves the labels, so each effect
		// restarts from the same place.
		initCookiePos = transferCookieEffect.transform.localPosition;
		initGemPos = transferGemEffect.transform.localPosition;

		// A single space keeps the effect labels empty until the first transfer.
		transferCookieEffect.text = " ";
		transferGemEffect.text = " ";

		RefreshTransferInfo();

		isReady = true;
	}
	

	public override void SetupPopUp (PopupHandler pHandler, Configuration pConfig, Definition pDef) {
		responseHandler = pHandler;
		
		// The Configuration is ignored, and setup goes through the two-argument overload, which
		// sets responseHandler again.
		SetupPopUp(pHandler, pDef);
		
	}

	public override void Show() {
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = false;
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
	}
	
	public override void FinishHide() {
		GetComponent<UIPanel>().enabled = false;
		screenPlane.gameObject.active = false;
		
		base.FinishHide();
		
		Destroy(gameObject);


		// GetGemsPressed sets this flag. The shop opens only once this popup has finished hiding,
		// and the flag is then cleared.
		if (moreGemsPressed) {
			Manager.PopupManager.ShowPopup(PopupType.Shop, null, null, null);
			moreGemsPressed = false;
		}
	}


	public override void ConfirmPressed() {
		// An inactive button ignores its press, so a hidden button cannot confirm, cancel or
		// close.
		if (!okButton.gameObject.active) return;
		
		base.ConfirmPressed ();
	}
	
	public override void CancelPressed () {
		if (!cancelButton.gameObject.active) return;
		
		base.CancelPressed ();
	}
	
	public override void ClosePressed () {
		if (!closeButton.gameObject.active) return;
		
		base.ClosePressed ();
	}

	public void Update() {
	}

	void GetGemsPressed() {
		ClosePressed();
		moreGemsPressed = true;

	}

	void TransferPressed () {
		transferCookiesNum = 1; 

		TransferToCookies();
	}


	void TransferToCookies () {
		// The balance is checked against the chosen count, so a tap on a gray x10 button with
		// fewer than 10 gems does nothing, and a zero count never transfers.
		if (Manager.UserProfileManager.GetSelectedProfile().Gems >= transferCookiesNum && transferCookiesNum != 0) {
			Manager.M3Wrapper.TransferGemToCookie(transferCookiesNum);	

			transferGemEffect.text = "- " + transferCookiesNum.ToString();
			// For 10 gems at rate 100, the labels read "- 10" and "+ 1000".
			transferCookieEffect.text = "+ " + (transferCookiesNum * transferRate).ToString();

			transferGemEffect.enabled = true;
			transferCookieEffect.enabled = true;

			Vector3 endCookiePos = initCookiePos;
			// Both labels float 30 units up from their stored start. Reset before enabling
			// restarts each tween from its beginning.
			endCookiePos.y += 30;
			tweenTransferCookiePos.from = initCookiePos;
			tweenTransferCookiePos.to = endCookiePos;

			Vector3 endGemPos = initGemPos;
			endGemPos.y += 30;
			tweenTransferGemPos.from = initGemPos;
			tweenTransferGemPos.to = endGemPos;

			tweenTransferCookiePos.Reset();
			tweenTransferCookiePos.enabled = true;
			tweenTransferGemPos.Reset();
			tweenTransferGemPos.enabled = true;
			tweenTransferCookieColor.Reset();
			tweenTransferCookieColor.enabled = true;
			tweenTransferGemColor.Reset();
			tweenTransferGemColor.enabled = true;


			Manager.Audio.SoundControl.PlayCommonSFX(SoundControl.CommonSFX.Button02);

			RefreshTransferInfo();
		}


	}

	void TransferX10Pressed () {
		transferCookiesNum = 10;
		TransferToCookies ();
	}

	void RefreshTransferInfo () {
		transferGem.text = "x " + transferCookiesNum;
		transferCookie.text = "x " + (transferCookiesNum * transferRate);
		currentCookie.text = Manager.UserProfileManager.GetSelectedProfile().Coins.ToString();
		currentGems.text = Manager.UserProfileManager.GetSelectedProfile().Gems.ToString();
		

		// This is a tint only: the buttons stay clickable, and TransferToCookies repeats the
		// balance check. OK needs at least 1 gem, and x10 needs at least 10.
		if (Manager.UserProfileManager.GetSelectedProfile().Gems >= 1 && transferCookiesNum != 0) {
			okButton.target.color		=
			okButtonLabel.color			=
			okBtnGem.color				= Color.white;

		}
		else {
			okButton.target.color		= 
			okButtonLabel.color			= 
			okBtnGem.color				= Color.gray;
		}  

		if (Manager.UserProfileManager.GetSelectedProfile().Gems >= 10 && transferCookiesNum != 0) {
			x10Button.target.color		= 
			x10ButtonLabel.color		=
			x10Btngem.color				= Color.white;
		}
		else {
			x10Button.target.color		= 
			x10ButtonLabel.color		= 
			x10Btngem.color				= Color.gray;
		}


		transferGem.panel.Refresh();
	}
}
