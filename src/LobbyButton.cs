/*
 * Lobby battle button, declared partial. It starts hidden. A click opens a battle confirmation
 * popup that warns energy will be spent, answered through ConfirmBattleResponse, but only while
 * connected to the internet and passing the acceptance test.
 */
using UnityEngine;
using System;
using System.Collections;


public partial class LobbyButton : MonoBehaviour {

    public UISprite glow;
	
	public void Start(){
		// The button stays hidden until something activates its GameObject.
		gameObject.SetActive(false);
	}
	
	#region UI Event handlers
	
	public void OnClick() {
		bool isOnlineVersion = Manager.NetworkEventManager.IsConnectedToInternet();
		bool isAcceptanceTest = Manager.NetworkEventManager.PassAcceptanceTest();
		
		// Safe mode, check network is used or it is not in the acceptance test
		if (isOnlineVersion == false || isAcceptanceTest == false) {
		  return;
		}
		
	    if (gameObject.activeSelf)
	    {
	        Localization localization = Localization.instance;

	        Hashtable attrMap = new Hashtable();
	        // Two line breaks come before the warning text, pushing it down inside the popup body.
	        attrMap.Add(AttributeKey.TEXT, Environment.NewLine + Environment.NewLine + localization.Get("txt_lose_ep_for_battle"));
	        attrMap.Add(AttributeKey.CONFIRM_BUTTON_LABEL, localization.Get("txt_battle"));

	        // The popup is identified by the numeric value of the BattleConfirm popup type,
	        // written as a string.
	        string key = ((int)PopupType.BattleConfirm /* force in stage selection */ ).ToString();
	        Definition definition = new Definition();
	        definition.Key = key;
	        definition.AttributeMap = attrMap;

	        Manager.PopupManager.ShowPopup(ConfirmBattleResponse, definition);
	    }
	}

    public void OnPress(bool isPressed)
    {
    }
	
	#endregion
	
}
