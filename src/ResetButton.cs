/*
 * On press-down, asks through a localized yes/no dialog whether to restore the selected hero's
 * default profile; on confirm, resets it and redraws the linked profile panel.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Reset button.
/// </summary>
public class ResetButton : MonoBehaviour {
    [SerializeField]
    private UserProfilePanel userProfielPanel;
	
	public void OnPress(bool isPressed){
		// Release events are ignored, so one tap opens one dialog.
		if(!isPressed)
			return;
			
		ShowResetWarningPoup();
	}
	
    public void ShowResetWarningPoup(){
        Hashtable map = new Hashtable();
		map.Add("Title", Localization.instance.Get("txt_Reset"));
        map.Add("Message", Localization.instance.Get("txt_RestoreProfileMsg"));
		map.Add("OKButtonLabel", Localization.instance.Get("txt_Yes"));
		map.Add("CancelButtonLabel", Localization.instance.Get("txt_No"));
        map.Add("PopupIcon", "caution_title");
        // The Dialog popup type is cast to its number to form the definition key.
        Definition def = new Definition(((int)PopupType.Dialog).ToString());
        def.AttributeMap = map;
        Manager.PopupManager.ShowPopup(new PopupController.PopupHandler(PressResetWarningPopup), def);   
    }
	
	private void PressResetWarningPopup(PopupResponse response)
    {
        switch (response)
        {
            // The profile is reset first, then reloaded, so the panel is drawn from the restored
            // data.
            case PopupResponse.Confirm:
                //after user choose yes, replace current profile with default profile
                Manager.UserProfileManager.RestoreDefaultProfile(
					Manager.UserProfileManager.GetSelectedProfile().HeroKey);

                //update profile information at user profile information panel
                Manager.UserProfileManager.GetSelectedProfile().ReloadUserProfile();
                if(userProfielPanel != null) {
                    // Hero keys look like HeroN, so Substring(4) leaves N, and subtracting 1 gives
                    // the zero-based panel index: Hero2 gives 1.
                    userProfielPanel.SetupUserProfile(int.Parse(Manager.UserProfileManager.GetSelectedHero().Substring(4)) - 1);
                }
                break;
            case PopupResponse.Cancel:
                //if user push no, hide popup
                break;
            case PopupResponse.Close:
                //not in use
                break;
        }
    }
}
