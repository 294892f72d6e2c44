using UnityEngine;

/// <summary>
/// @brief Handle buy button on upgrade menu scene, when actived, shop popup will show.
/// </summary>
public class BuyButton : MonoBehaviour {
    [SerializeField]
    private PopupType popupType;    //popup type
    [SerializeField]
    private BuyUnit buyUnit;        //buy unit currency type
    [SerializeField]
    private UITabHost tabHost;      //tab host for refresh profile upgrade after buying
		
	public virtual void OnClick(){
		PopupController controller = 
			Manager.PopupManager.ShowPopup(popupType, 
				new PopupController.PopupHandler(OnShopPopupClose), null, null);
		
		// The cast assumes a Shop popup controller is a ShopPopup.
		if(popupType == PopupType.Shop){
			((ShopPopup) controller).SetupPackage(buyUnit);
		}
		
		Debug.Log("BuyButton - OnClick - " + controller);
	}
    
    public void OnShopPopupClose(PopupResponse response){
        switch (response)
        {
            //if user actived buy item
            case PopupResponse.Confirm:
                // Both Confirm and Close refresh the tab so that new balances show; Cancel does
                // not.
                if(tabHost != null) {
                    tabHost.RefreshCurrentTab();
                }
                break;
            //if user cancel buy item
            case PopupResponse.Cancel:
                break;
            //if user push close button
            case PopupResponse.Close:
                if(tabHost != null) {
                    tabHost.RefreshCurrentTab();
                }
                break;
        }
    }
}
