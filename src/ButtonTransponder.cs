/*
 * Relays NGUI click, press and release events either to delegates set in code or, in message mode,
 * as a SendMessage to a chosen GameObject.
 */
using UnityEngine;

public class ButtonTransponder : MonoBehaviour {
	
	public enum ButtonMode{
		byDelegate,
		byMessage
	}
	
	public enum ButtonAction{
		onClick,
		onPress,
		onRelease
	}
	
	public delegate void ButtonReceiver();
	public ButtonMode mode;
	public ButtonAction trigger;
	public GameObject msgReceiver;
	/// <summary>
	/// Message mode sends nothing while this is empty or the receiver is unset.
	/// </summary>
	public string msgCall= string.Empty;
	public ButtonReceiver onClickButton;
	public ButtonReceiver onPressButton;
	public ButtonReceiver onRelessButton;
	
	
	
	//OnClick
	public void OnClick(){
	
		if(mode == ButtonMode.byDelegate){
			if(onClickButton != null){
					onClickButton();
			}
		}else if(mode == ButtonMode.byMessage){
			sendMsg(ButtonAction.onClick);
		}
	}
	//OnPress
	public void OnPress(bool isPressed){
		if(!isPressed){
			//release
			if(mode == ButtonMode.byDelegate){
				if(onRelessButton != null){
					onRelessButton();
				}
			}else if(mode == ButtonMode.byMessage){
				sendMsg(ButtonAction.onRelease);
			}	
		}else{
			//press
			if(mode == ButtonMode.byDelegate){
				if(onPressButton != null){
					onPressButton();
				}
			}else if(mode == ButtonMode.byMessage){
				sendMsg(ButtonAction.onPress);
			}
		}

	}
	
	private void sendMsg(ButtonAction action){
		// Only the one event kind named by trigger is forwarded, while delegate mode ignores
		// trigger and calls any non-null delegate; the receiver's method gets this component as
		// its argument.
		if(trigger == action && msgReceiver != null && msgCall != string.Empty){
			msgReceiver.SendMessage(msgCall, this, SendMessageOptions.DontRequireReceiver);
			
		}
	}
}
