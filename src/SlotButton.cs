/*
 * Shows one selection slot as an image button, either a definition's icon with the cancel mark
 * visible or a blank icon with the mark hidden. Pressing it notifies a handler and then empties
 * the slot.
 */
using UnityEngine;

public class SlotButton : MonoBehaviour {
	const string BLANK_ICON_NAME = "popup_select_blankicon";

	public UIImageButton button;
	public UISprite cancel;
	
	public delegate void PressHandler(SlotButton slotButton);
	public PressHandler pressHandler;
	
	private Definition def;
	public Definition Def {
		get {
			return def;
		}
		set {
			def = value;
		}
	}
	
	public void SetupButton(Configuration config, string key) {
		def = config.GetDefinitionByInternalKey(key);
		SetupButton(def);
	}
	
	public void SetupButton (Definition def) {
		this.def = def;
		
		if (def == null) {
			button.normalSprite = BLANK_ICON_NAME;
			cancel.enabled = false;
		} else {
			button.normalSprite = def.GetAttributeValue("icon");
			cancel.enabled = true;
		}
		
		// Hover, pressed and target sprites all follow the normal sprite, so the slot looks the
		// same in every state. MakePixelPerfect then resizes it to the new sprite.
		button.hoverSprite = button.normalSprite;
		button.pressedSprite = button.normalSprite;
		button.target.spriteName = button.normalSprite;
		button.target.MakePixelPerfect();
	}
	
	public void OnPress(bool isPressed) {
		if (!isPressed) return;
		
		Debug.Log(this + " pressed , empty this slot");
		
		// The handler runs before def is cleared, so it can still read Def to learn which entry is
		// being removed.
		if( pressHandler != null ) {
			pressHandler(this);
		}
		
		button.normalSprite = BLANK_ICON_NAME;
		cancel.enabled = false;
		button.hoverSprite = button.normalSprite;
		button.pressedSprite = button.normalSprite;
		button.target.spriteName = button.normalSprite;
		button.target.MakePixelPerfect();
		
		def = null;
	}
}
