/*
 * Shows a revive prompt whose title, message, button labels, coin count, potion quantity and row
 * of picked-item icons come from Definition attributes. SetupPopUp fills the widgets and sets
 * isReady. Show starts the scale tween, which calls OnShowAnimationEnd, and Hide plays the same
 * tween reversed toward OnHideAnimationEnd. FinishHide destroys the object, so each display needs
 * a new instance.
 */
using UnityEngine;
using System;

public class RevivePopup : PopupController {
	[SerializeField]
	UISprite		screenPlane;

	[SerializeField]
	UILabel			title;
	[SerializeField]
	UILabel			message;
	[SerializeField]
	UILabel			coinNum;
	[SerializeField]
	UILabel			gemNum;
	[SerializeField]
	UILabel			okButtonLabel;
	[SerializeField]
	UILabel			cancelButtonLabel;
	[SerializeField]
	UIImageButton	okButton;
	[SerializeField]
	UIImageButton	cancelButton;
	[SerializeField]
	Transform		itemPanel;
	[SerializeField]
	UISprite 		iconPrefab;
	[SerializeField]
	TweenScaleWithBounce	animationObject;

	// For Parsing attr in Definition
	Definition		def;
	Configuration	config;

	int iconScale = 56;


	public override PopupType GetPopupType() {
		return PopupType.Revive;
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;

		if (pDef.AttributeMap["Title"] != null) {
			title.text = pDef.GetAttributeValue("Title");
		}
		if (pDef.AttributeMap["Message"] != null) {
			message.text = pDef.GetAttributeValue("Message");
		}
		// With an OK label, the cancel button stays active but its sprite is disabled and its
		// label blanked. The CancelButtonLabel check below re-enables both, so a definition with
		// both keys shows two buttons.
		if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null) {
			okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);

			cancelButton.target.enabled = false;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = " ";
		}
		if (pDef.AttributeMap["CancelButtonLabel"] != null) {
			cancelButton.target.enabled = true;
			cancelButton.gameObject.active = true;
			cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");
		}
		if (pDef.AttributeMap["PickedCoinNum"] != null) {
			coinNum.text = " x " + pDef.GetAttributeValue("PickedCoinNum");
		}
		if (pDef.AttributeMap["revivePotionQty"] != null) {
			gemNum.text = " x " + pDef.GetAttributeValue("revivePotionQty");
		}
		if (pDef.AttributeMap["PickedItemIcons"] != null) {
			string[] list = pDef.GetAttributeValue("PickedItemIcons").Split(',');

			// Icons sit 64 units apart and the row is centered on the panel: for three icons
			// leftPos starts at -64 and they land at -64, 0 and 64, while a single icon sits at 0.
			int leftPos = -32*(list.Length -1);

			for (int i=0; i<list.Length; i++) {
				UISprite icon = (UISprite)Instantiate(iconPrefab);
				icon.spriteName = list[i];
				icon.MakePixelPerfect();
				
				Transform t = icon.transform;
				t.parent = itemPanel;
				// Width becomes iconScale and height keeps the pixel-perfect aspect ratio, so a
				// 112 by 80 sprite becomes 56 by 40. The division is in floats because
				// localScale.x is a float.
				t.localScale = new Vector3(iconScale, t.localScale.y * (iconScale/t.localScale.x), 1);
				t.localPosition = new Vector3(leftPos, 0,1);
				leftPos += 64;
			}
		}

		isReady = true;
	}

	
	void Update() {
		if (isShowing && isReady) {
			// Escape only acts while the popup is showing and ready, and it hides the popup
			// whether or not a handler was set.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				if (responseHandler != null) {
					responseHandler(PopupResponse.Cancel);
				}
				Manager.PopupManager.HideLastPopup();
			}
		}
	}
	
	public override void Show() {
		GetComponent<UIPanel>().enabled = true;
		screenPlane.enabled = true;
		screenPlane.gameObject.active = true;

		isShowing = true;
		// isReady stays false until the opening tween ends, which blocks the Escape handling in
		// Update.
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
	}
}
