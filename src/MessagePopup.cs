using UnityEngine;
using System.Collections;

/// <summary>
/// The plain message popup: title, message, image text, icon and the OK, Cancel and Close buttons, set from the
/// Definition's attributes (Title, Message or the energy warning's TimeRemain, ImageText, PopupIcon, OKButtonLabel, CancelButtonLabel,
/// OKButtonVisible, CancelButtonVisible, CloseButtonVisible). A button shows when it has a label
/// or its Visible attribute says true; Close shows unless CloseButtonVisible says false.
/// The pause popup's ContinueButtonLabel, RestartButtonLabel and ExitButtonLabel name the OK,
/// Cancel and Close buttons.
/// </summary>
public class MessagePopup : PopupController {
	[SerializeField]
	UILabel title;
	[SerializeField]
	UILabel message;
	[SerializeField]
	UILabel imageText;
	[SerializeField]
	UISprite icon;
	[SerializeField]
	ButtonTransponder okButton;
	[SerializeField]
	UILabel okButtonLabel;
	[SerializeField]
	ButtonTransponder cancelButton;
	[SerializeField]
	UILabel cancelButtonLabel;
	[SerializeField]
	ButtonTransponder closeButton;
	[SerializeField]
	UILabel closeButtonLabel;

	void Awake() {
		if (okButton != null) okButton.onClickButton = ConfirmPressed;
		if (cancelButton != null) cancelButton.onClickButton = CancelPressed;
		if (closeButton != null) closeButton.onClickButton = ClosePressed;
	}

	public override void SetupPopUp(PopupHandler pHandler, Definition pDef) {
		responseHandler = pHandler;
		Hashtable attr = (pDef != null && pDef.AttributeMap != null) ? pDef.AttributeMap : new Hashtable();

		title.text = Text(attr, "Title") ?? " ";
		message.text = Text(attr, "Message") ?? Text(attr, AttributeKey.TEXT) ?? Text(attr, "TimeRemain") ?? " ";
		if (imageText != null) imageText.text = Text(attr, "ImageText") ?? " ";

		if (icon != null) {
			string iconName = Text(attr, "PopupIcon");
			icon.enabled = iconName != null;
			if (iconName != null) icon.spriteName = iconName;
		}

		string okLabel = Text(attr, KEY_OK_BTN_LABEL) ?? Text(attr, AttributeKey.CONFIRM_BUTTON_LABEL) ?? Text(attr, "ContinueButtonLabel");
		SetButton(okButton, okButtonLabel, okLabel, Flag(attr, "OKButtonVisible", okLabel != null));

		string cancelLabel = Text(attr, "CancelButtonLabel") ?? Text(attr, "RestartButtonLabel");
		SetButton(cancelButton, cancelButtonLabel, cancelLabel, Flag(attr, "CancelButtonVisible", cancelLabel != null));

		SetButton(closeButton, closeButtonLabel, Text(attr, "ExitButtonLabel"), Flag(attr, "CloseButtonVisible", true));

		isReady = true;
	}

	public override void FinishHide() {
		base.FinishHide();
		// Each show builds a fresh popup from its prefab.
		Destroy(gameObject);
	}

	private static void SetButton(ButtonTransponder button, UILabel label, string text, bool visible) {
		if (button == null) return;
		button.gameObject.SetActive(visible);
		if (label != null && text != null) label.text = text;
	}

	private static string Text(Hashtable attr, string key) {
		return attr[key] == null ? null : attr[key].ToString();
	}

	private static bool Flag(Hashtable attr, string key, bool otherwise) {
		return attr[key] == null ? otherwise : bool.Parse(attr[key].ToString());
	}
}
