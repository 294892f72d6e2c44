/*
 * Shows one dungeon on the selection screen. setupIcon copies the dungeon definition's attributes
 * into fields. ChangeIcon then sets the glow, lock, collider and button sprites from the selected
 * profile's unlock state. OnClick opens a purchase confirmation, and a Confirm answer redraws the
 * icon as selected. setupIcon has to run before ChangeIcon or OnClick, because both rely on the
 * dungeonID and sprite names it fills in.
 */
using UnityEngine;
using System;

public class DungeonIcon : MonoBehaviour {

    public UISprite iconImage;
    public UISprite glowImage;
    public UISprite lockImage;
    public UILabel nameLabel;

    private BuyUnit buyUnit;
    private int unlockPrice;
    private UserProfileManager userProfileMgr;
    private bool comingSoon = false;
    
    private string iconOnSpriteName = string.Empty;
    private string iconOffSpriteName = string.Empty;
    private int dungeonID = 1;

    void Start()
    {
        userProfileMgr = Manager.UserProfileManager;
    }

    public void setupIcon(Definition def, int dIndex)
    {
        // The attribute is optional, and when it is absent comingSoon stays false; bool.Parse
        // throws on any text other than true or false.
        if (def.AttributeMap["ComingSoon"] != null) {
            comingSoon = bool.Parse(def.GetAttributeValue("ComingSoon"));
        }
        
        // Enum.Parse throws if buyUnit is missing or is not a BuyUnit member name, and int.Parse
        // on the next line throws the same way for unlockPrice.
        buyUnit = (BuyUnit)Enum.Parse(typeof(BuyUnit), def.GetAttributeValue("buyUnit"));
        unlockPrice = int.Parse(def.GetAttributeValue("unlockPrice"));
        nameLabel.text = Localization.instance.Get(def.GetAttributeValue("DisplayName"));
        iconOnSpriteName = def.GetAttributeValue("icon_on");
        iconOffSpriteName = def.GetAttributeValue("icon_off");
        // The icon shows its "on" sprite until the first ChangeIcon call.
        iconImage.spriteName = iconOnSpriteName;

        dungeonID = def.Id;

        // The manager is fetched here as well as in Start, so it is set even if setupIcon runs
        // before Start.
        userProfileMgr = Manager.UserProfileManager;
    }

    public void ChangeIcon(bool isSelected, bool isFutureDungeon)
    {
        UIImageButton uIImageButton = GetComponent<UIImageButton>();
        // The unlock state is read again from the selected profile on every call, so a purchase
        // shows up on the next redraw.
        bool isLocked = !Manager.UserProfileManager.GetSelectedProfile().IsDungeonUnlocked(dungeonID);
        
        // Coming-soon overrides everything else: the icon shows its on sprite, but there is no
        // lock and it cannot be clicked.
        if (comingSoon) {
            glowImage.enabled = false;
            collider.enabled = false;
            lockImage.enabled = false;
            uIImageButton.enabled = false;
            iconImage.spriteName = iconOnSpriteName;
            return;
        }
        
        if (isSelected) {
            glowImage.enabled = true;
            // A selected dungeon is clickable only while locked, so selecting an unlocked one
            // never opens the purchase popup.
            collider.enabled = isLocked;
            uIImageButton.enabled = isLocked;
            lockImage.enabled = isLocked;

            if (isLocked) {
                uIImageButton.normalSprite = iconOffSpriteName;
                uIImageButton.hoverSprite = iconOnSpriteName;
                uIImageButton.pressedSprite = iconOnSpriteName;
                iconImage.spriteName = iconOffSpriteName;
            } else {
                iconImage.spriteName = iconOnSpriteName;
            }
        } else {
            // For an unselected dungeon the lock shows if it is locked or isFutureDungeon is set;
            // an unlocked future dungeon still shows a lock.
            lockImage.enabled = (isLocked || isFutureDungeon) ? true : false;
            glowImage.enabled = false;
            collider.enabled = false;
            uIImageButton.enabled = false;
            iconImage.spriteName = iconOffSpriteName;
        }
    }

    public void OnClick()
    {
        string key = ((int)PopupType.ConfirmBuy).ToString();
        // The definition from the dungeon config supplies the popup's attributes, and its Key is
        // overwritten with the ConfirmBuy popup type.
        Definition definition = Manager.DungeonConfig.getDungeonSetting(dungeonID); // Copy from dungeon setting for get attribute
        definition.Key = key;
        Manager.PopupManager.ShowPopup(ConfirmBuy, definition);
    }

    public void ConfirmBuy(PopupResponse response)
    {
        switch (response)
        {
            // Other responses leave the icon unchanged. Confirm redraws it as selected and not
            // future, reading the unlock state afresh.
            case PopupResponse.Confirm:
                ChangeIcon(true, false);
                break;
        }
    }
}
