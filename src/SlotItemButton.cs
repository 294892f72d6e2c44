/*
 * Item slot button. Awake puts it in a cooldown group with the UIFilledButtons under its parent.
 * SetupButton shows the item's stock from the profile and greys out an empty slot, taking it out
 * of the group. A click asks the item controller to use the item; on success it starts the group
 * cooldown, refreshes the count and greys the button at zero. Every click is then reported to
 * slotItemHandler. Buttons sort by buttonIndex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HutongGames.PlayMaker.Actions;

public class SlotItemButton : MonoBehaviour, IComparable<SlotItemButton>
{
	#region Public delegate functions
	public delegate void SlotItemHandler(string itemKey);
	public SlotItemHandler slotItemHandler;
	#endregion
	
	private string itemKey;
	private int itemKeyQty;

    private ItemControl itemControl;

	#region Public components
	public int buttonIndex;
	
	private UserProfile userProfile;
	
	public string ItemKey
	{
		get{return itemKey;}
		set{itemKey = value;}
	}
	
	protected UIFilledButton filledButton;
	public UIFilledButton FilledButton
	{
		get{return filledButton;}
		set{filledButton = value;}
	}
	
	public ItemControl ItemControl
	{
		get{return itemControl;}
		set{itemControl = value;}
	}
	#endregion
	
	#region Private variables
	private string buttonOnImageName;
	protected string originalText;
    public bool demoItem = false;
	#endregion
	
	
	#region Private functions
	public void Awake()
	{
		// The profile is cached here, and later stock counts are read from it.
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		
		filledButton = GetComponent<UIFilledButton>();

		// By default GetComponentsInChildren finds only active objects, and the group includes
		// this button itself.
		filledButton.CoolDownGroup = new List<UIFilledButton>(transform.parent.GetComponentsInChildren<UIFilledButton>());
		
		// If no label is assigned, the first child UILabel is used.
		if(filledButton.Label == null)
			filledButton.Label = GetComponentInChildren<UILabel>();
		
		filledButton.Label.text = string.Empty;
		
		filledButton.fillTarget.fillAmount = 0;
		originalText = filledButton.Label.text;
	}
	
	public void Update()
	{
	}
	
	public void LockButton()
	{
		// A locked slot shows a count of "0" and the locked sprite, leaves the cooldown group, and
		// is deactivated rather than left visible.
		filledButton.Label.text = "0";
		
		filledButton.normalSprite = "locked_82";
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;
		
		filledButton.enabled = false;
        filledButton.RemoveButtonInCoolDownGroup(filledButton);
		gameObject.active = false;
	}
	
	public void SetupButton(Definition itemDef)
    {
		itemKey = itemDef.Key;
        // Demo items act as if one is in stock and never read the profile.
        if (this.demoItem)
            itemKeyQty = 1;
        else
		    itemKeyQty = userProfile.InGameItemQty[itemKey];
		
		filledButton.Label.text = itemKeyQty.ToString();
		
		// Without an icon attribute, buttonOnImageName keeps whatever value it held before.
		if (itemDef.GetAttributeValue("icon") != null)
			buttonOnImageName = itemDef.GetAttributeValue("icon");
		
		// An empty slot cannot be pressed, is tinted grey, and is removed from the group.
		if (itemKeyQty == 0) {
			filledButton.AllowPress = false;
			filledButton.target.color = new Color(0.7f, 0.7f, 0.7f);
            filledButton.RemoveButtonInCoolDownGroup(filledButton);
		} else {
			filledButton.target.color = new Color(1f, 1.0f, 1.0f);
		}
		
		filledButton.normalSprite = buttonOnImageName;
        // The fill overlay also uses the icon sprite.
        filledButton.fillTarget.spriteName = filledButton.normalSprite;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;
        filledButton.target.MakePixelPerfect();
	}
	
	public void OnClick()
	{
        Debug.Log(this.name);
		// Only an enabled, non-demo button with an item controller can use an item.
		if (enabled && (itemControl != null) && (!demoItem))
        {
            bool pressed = itemControl.PressedItemButton(itemKey);
		
		    if (pressed) 
            {
                // The whole group starts its cooldown, using the controller's ItemCoolDown as the
                // duration.
                filledButton.TriggerGroupButton(true);

                filledButton.SetGroupFillDuration(itemControl.ItemCoolDown);
		    	
		    	// The count is read again after use, and at zero the button is greyed and leaves
		    	// the group.
		    	itemKeyQty = userProfile.InGameItemQty[itemKey];
		    	filledButton.Label.text = itemKeyQty.ToString();
		    	
		    	if (itemKeyQty <= 0) {
		    		DisableButton(true);
                    filledButton.RemoveButtonInCoolDownGroup(filledButton);
                }
            }
        }

		// The handler is called on every click, including demo, disabled or refused ones.
		if (slotItemHandler != null)
            slotItemHandler(itemKey);
	}
	
	public void DisableButton(bool disable)
	{
        if (disable)
        {
            filledButton.target.color = new Color(0.7f, 0.7f, 0.7f);
        }
        else
        {
            filledButton.target.color = new Color(1f, 1f, 1f);
        }

		// Only the normal and hover sprites are reset here; pressed and disabled keep their
		// earlier values.
		filledButton.normalSprite = buttonOnImageName;
        filledButton.hoverSprite = buttonOnImageName;
        filledButton.target.spriteName = filledButton.normalSprite;
	}
	
	public int CompareTo(SlotItemButton other)
	{
		// The order is ascending by buttonIndex.
		return buttonIndex.CompareTo(other.buttonIndex);
	}
	
	#endregion
}
