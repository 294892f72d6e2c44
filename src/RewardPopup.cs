/*
 * Configures a general message-or-reward popup from Definition attributes: its position, icon,
 * title, message layout, button labels and visibility, and a list of rewarded items laid out in a
 * clipped strip. The icon, text and button widgets are touched only when assigned in the
 * inspector, and each setting only when its key is present. Positions and scales are read as "x,y"
 * strings and are ignored unless they split into exactly two parts. float.Parse throws on a
 * malformed number. Show, Hide and the Finish methods run a tween-driven sequence that ends with
 * the object destroyed.
 */
using UnityEngine;
using System;

public class RewardPopup : PopupController {
	public const string		KEY_REWARDED_ITEM	= "RewardedItem";
	public const int		INDEX_REWARD_ICON	= 0;
	public const int		INDEX_REWARD_QTY	= 1;

	[SerializeField]
	UISprite	screenPlane;
	[SerializeField]
	UISprite	icon;
	[SerializeField]
	UILabel		title;
	[SerializeField]
	UILabel		message;
	[SerializeField]
	UILabel		bottomMessage;
	[SerializeField]
	UILabel		okButtonLabel;
	[SerializeField]
	UILabel		cancelButtonLabel;
	[SerializeField]
	UIImageButton	okButton;
	[SerializeField]
	UIImageButton	cancelButton;
	[SerializeField]
	UIImageButton	closeButton;
	[SerializeField]
	Transform	itemPanel;
	[SerializeField]
	GameObject	itemPrefab;
	[SerializeField]
	UIPanel		itemDragPanel;
	[SerializeField]
	TweenScaleWithBounce	animationObject;

	// For Parsing attr in Definition
	Definition		def;
	Configuration	config;

	/// <summary>
	/// Used with a margin of 120 to decide whether the item strip is narrowed to fit its items.
	/// </summary>
	int				ITEM_PANEL_WIDTH 	= 350;

	/// <summary>
	/// This is set per prefab in the inspector and returned by GetPopupType, so the same class can
	/// report different popup types.
	/// </summary>
	[SerializeField]
	PopupType 		popupType			= PopupType.Massage;


	public override PopupType GetPopupType() {
		return popupType;
	}
	
	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;
		def = pDef;

		// for pop up position
		if (pDef.AttributeMap["PopupPosition"] != null) {
			string[] p = pDef.GetAttributeValue("PopupPosition").Split(',');
			if (p.Length == 2) {
				animationObject.transform.localPosition = new Vector3(float.Parse(p[0]), float.Parse(p[1]), -1);
			}
		}
		if (icon != null) {
			if (pDef.AttributeMap["PopupIcon"] != null) {
				icon.spriteName = pDef.GetAttributeValue("PopupIcon");
				icon.MakePixelPerfect();
			}
			else {
				// Without a PopupIcon key, the icon sprite is hidden instead of showing the
				// prefab's sprite.
				icon.enabled = false;
			}
			// for pop up icon position
			if (pDef.AttributeMap["PopupIconPosition"] != null) {
				string[] p = pDef.GetAttributeValue("PopupIconPosition").Split(',');
				if (p.Length == 2) {
					icon.transform.localPosition = new Vector3(float.Parse(p[0]), float.Parse(p[1]), -1);
				}
			}
		}
		if (title) {
			if (pDef.AttributeMap["Title"] != null) {
				title.text = pDef.GetAttributeValue("Title");
			}
			// for title position
			if (pDef.AttributeMap["TitlePosition"] != null) {
				string[] p = pDef.GetAttributeValue("TitlePosition").Split(',');
				if (p.Length == 2) {
					title.transform.localPosition = new Vector3(float.Parse(p[0]), float.Parse(p[1]), -3);
				}
			}
		}
		if (message) {
			if (pDef.AttributeMap["Message"] != null) {
				message.text = pDef.GetAttributeValue("Message");
			}
			// for message position
			if (pDef.AttributeMap["MessagePosition"] != null) {
				string[] p = pDef.GetAttributeValue("MessagePosition").Split(',');
				if (p.Length == 2) {
					message.transform.localPosition = new Vector3(float.Parse(p[0]), float.Parse(p[1]), -3);
				}
			}
			// for message scale
			if (pDef.AttributeMap["MessageScale"] != null) {
				string[] p = pDef.GetAttributeValue("MessageScale").Split(',');
				if (p.Length == 2) {
					message.transform.localScale = new Vector3(float.Parse(p[0]), float.Parse(p[1]), 1);
				}
			}
			// for message line width
			if (pDef.AttributeMap["MessageLineWidth"] != null) {
				int w = int.Parse(pDef.GetAttributeValue("MessageLineWidth"));
				message.lineWidth = w;
			}
			// for message pivot
			if (pDef.AttributeMap["MessagePivot"] != null) {
				// Enum.Parse with ignoreCase set to true accepts any casing of a UIWidget.Pivot
				// name, such as "left" for Left. An unknown name throws.
				UIWidget.Pivot p = (UIWidget.Pivot) Enum.Parse(typeof (UIWidget.Pivot), pDef.GetAttributeValue("MessagePivot"), true);
				message.pivot = p;
			}
		}
		if (bottomMessage) { if (pDef.AttributeMap["BottomMessage"] != null) { bottomMessage.text = pDef.GetAttributeValue("BottomMessage"); } }


		if (okButton != null) {
			if (pDef.AttributeMap[KEY_OK_BTN_LABEL] != null) {
				okButtonLabel.text = pDef.GetAttributeValue(KEY_OK_BTN_LABEL);

				// A lone OK button is centered. If a cancel label is also given, the block below
				// moves OK to x 120 and cancel to x -120.
				okButton.transform.localPosition = Vector3.zero;
				if (cancelButton != null) {
					cancelButton.target.enabled = false;
					cancelButton.gameObject.active = true;
					cancelButtonLabel.text = " ";
				}
			}
			if (pDef.AttributeMap["OKButtonVisible"] != null) {
				// Visibility flags are read straight from AttributeMap and must be "true" or
				// "false", in any casing, for bool.Parse. The label is blanked whatever the value.
				bool enableOk = bool.Parse((string)(pDef.AttributeMap["OKButtonVisible"]));
				okButton.target.enabled = enableOk;
				okButton.gameObject.active = enableOk;
				okButtonLabel.text = " ";
			}
			// for OK button position
			if (pDef.AttributeMap["OKButtonPosition"] != null) {
				string[] p = pDef.GetAttributeValue("OKButtonPosition").Split(',');
				if (p.Length == 2) {
					okButton.transform.localPosition = new Vector3(float.Parse(p[0]), float.Parse(p[1]), 0);
				}
			}
		}
		if (cancelButton != null) {
			if (pDef.AttributeMap["CancelButtonLabel"] != null) {
				cancelButton.target.enabled = true;
				cancelButton.gameObject.active = true;
				cancelButtonLabel.text = pDef.GetAttributeValue("CancelButtonLabel");

				okButton.transform.localPosition = new Vector3(120, 0, 0);
				cancelButton.transform.localPosition = new Vector3(-120, 0, 0);
			}
			if (pDef.AttributeMap["CancelButtonVisible"] != null) {
				bool enableCancel = bool.Parse((string)(pDef.AttributeMap["CancelButtonVisible"]));
				cancelButton.target.enabled = enableCancel;
				cancelButton.gameObject.active = enableCancel;
				cancelButtonLabel.text = " ";
			}
		}

		if (closeButton != null) {
			if (pDef.AttributeMap["CloseButtonVisible"] != null) {
				bool enableClose = bool.Parse((string)(pDef.AttributeMap["CloseButtonVisible"]));
				closeButton.target.enabled = enableClose;
				closeButton.gameObject.active = enableClose;
			}
		}

		if (pDef.AttributeMap[KEY_REWARDED_ITEM] != null) {
			// Items are "icon,qty" pairs, each ending with ";". The loop stops one short of the
			// split length, so text after the last ";" is never read. For example, "coin,5;gem,0;"
			// splits into three segments, two are read, and one item is created because zero
			// quantities are skipped.
			string[] tmpItemList = pDef.GetAttributeValue(KEY_REWARDED_ITEM).Split(';');

			int count = 0;
			for (int i = 0; i < tmpItemList.Length-1; i++) {
				string[] item = tmpItemList[i].Split(',');

				// Entries without exactly two fields are skipped, and int.Parse throws if the
				// quantity is not a number.
				if (item.Length == 2 && int.Parse(item[INDEX_REWARD_QTY]) > 0) {
					GameObject prefab = (GameObject) Instantiate(itemPrefab);
					UISprite itemIcon = prefab.GetComponentInChildren<UISprite>();
					itemIcon.spriteName = item[INDEX_REWARD_ICON];
					UILabel itemLabel = prefab.GetComponentInChildren<UILabel>();
					itemLabel.text		= "x "+item[INDEX_REWARD_QTY];
					prefab.transform.parent = itemPanel;
					// Setting transform.parent keeps world scale, so local scale is reset to one
					// to match the item panel's units.
					prefab.transform.localScale = Vector3.one;

					count++;
				}
			}

			// Each item is taken as 110 units wide. When the row is narrower than 470, the clip
			// width shrinks to fit and the panel shifts left by half. With 3 items, 330 < 470, so
			// the clip width is 330 and the panel x is -165. With 5 items (550), the clip range is
			// left unchanged.
			if (count*110 < ITEM_PANEL_WIDTH+120) {
				itemDragPanel.clipRange = new Vector4(itemDragPanel.clipRange.x, itemDragPanel.clipRange.y, count*110, itemDragPanel.clipRange.w);
				itemPanel.localPosition = new Vector3(-55*count, itemPanel.localPosition.y, itemPanel.localPosition.z);
			}
			// UITable.Reposition arranges the new children and runs whether or not the clip was
			// narrowed.
			itemPanel.gameObject.GetComponent<UITable>().Reposition();
		}

		isReady = true;
	}

	public override void Show() {
		GetComponent<UIPanel>().enabled = true;
		// The backdrop starts disabled and is enabled only in FinishShow, after the opening tween.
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

		// Each reward popup is destroyed on hide and never reused, so every display sets up a new
		// instance.
		Destroy(gameObject);
	}
}
