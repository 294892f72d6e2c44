/*
 * Hero skill button. SetupButton takes the icon and cooldown from a skill definition and starts
 * the button greyed and unpressable. A click passes the skill index to the hero controller; on
 * success the fill duration is set to the hero's cooldown timer and skillActivedHandler is told.
 * LockButton and UnLockButton switch between a locked, unclickable look and a clickable one.
 * Buttons sort by buttonIndex. Start must run before the other methods, because it fetches the
 * UIFilledButton they all use.
 */
using UnityEngine;
using System;

public class SkillButton : MonoBehaviour, IComparable<SkillButton>
{
	public int buttonIndex;
	public int spIndex;
	public HutongGames.PlayMaker.Actions.HeroControl heroControl;

    public delegate void SkillActivedHandler(int spIdx);
    public SkillActivedHandler skillActivedHandler;
	
	private UIFilledButton filledButton;
	public UIFilledButton FilledButton
	{
		get{return filledButton;}
		set{filledButton = value;}
	}
	
    [SerializeField] protected UISprite bg;
    [SerializeField] protected UISprite debuffIcon;
    [SerializeField] protected TweenAlpha debuffTweenAlpha;

    public string buttonOnImageName = "icon_skill_on";
    public string buttonOffImageName = "icon_skill_off";
    private string originalText;

    public void Start()
    {
        filledButton = GetComponent<UIFilledButton>();
        filledButton.Label.text = string.Empty;
        // The text is captured after the label is cleared, so originalText holds an empty string.
        originalText = filledButton.Label.text;
    }
	
	public virtual void SetupButton(Definition spDef, int spIndex)
	{
		// Without an icon attribute the default on and off sprite names are kept; with one, the
		// off name is the icon name plus "_off".
		if (spDef.GetAttributeValue("icon") != null) {
			buttonOnImageName = spDef.GetAttributeValue("icon");
			buttonOffImageName = spDef.GetAttributeValue("icon") + "_off";
		}

        this.spIndex = spIndex;
		
		filledButton.normalSprite = buttonOnImageName;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;

        // A missing attackCoolDown falls back to a fill duration of 1.
        if (spDef.GetAttributeValue("attackCoolDown") != null)
            filledButton.FillDuration = float.Parse((string)spDef.AttributeMap["attackCoolDown"]);
        else
            filledButton.FillDuration = 1f;

        // The button starts fully filled, ignores presses, and is tinted grey.
        filledButton.fillTarget.fillAmount = 1f;
        filledButton.AllowPress = false;
        DisableButton(true);
	}
	
	public void DisableButton(bool disable)
	{
        if (disable)
        {
            // Disabling only changes the tint: 0.7 grey instead of white.
            filledButton.target.color = new Color(0.7f, 0.7f, 0.7f);
        }
        else
        {
            filledButton.target.color = new Color(1f, 1f, 1f);
        }

        // The sprite is always reset to the current on name; the off name is not used here.
        ApplySpriteToButton(buttonOnImageName);
	}

    public void LockButton()
    {
        filledButton.fillTarget.fillAmount = 0f;
        // LockButton overwrites the on name, so later DisableButton calls keep showing the locked
        // sprite until SetupButton sets an icon again.
        buttonOnImageName = "locked_82";
        ApplySpriteToButton(buttonOnImageName);
        filledButton.enabled = false;
        gameObject.active = true;

        if (bg != null)
        {
            filledButton.target.color = new Color(1f, 1f, 1f);
            bg.color = new Color(0.5f, 0.5f, 0.5f);
        }

        // With the collider off, clicks never reach OnClick.
        collider.enabled = false;
    }

    public void UnLockButton()
    {
        // Unlocking does not restore the skill icon; SetupButton is what sets it back.
        filledButton.enabled = true;
        gameObject.active = true;

        if (bg != null)
        {
            filledButton.target.color = new Color(1f, 1f, 1f);
            bg.color = new Color(1f, 1f, 1f);
        }

        collider.enabled = true;
    }

    protected void HideIcon()
    {
        filledButton.enabled = false;
        filledButton.target.enabled = false;
        filledButton.fillTarget.enabled = false;
    }

    public void PlayDebuffEffect(bool trigger)
    {
        debuffIcon.enabled = trigger;
        // Resetting before enabling makes the fade restart from its beginning each time the effect
        // is triggered.
        debuffTweenAlpha.Reset();
        debuffTweenAlpha.enabled = trigger;
    }

    private void ApplySpriteToButton(string spriteName)
    {
        filledButton.normalSprite = spriteName;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;
        // MakePixelPerfect resizes the sprite to its native pixel size after the sprite change.
        filledButton.target.MakePixelPerfect();
    }
	
	public void OnClick()
	{
		TriggerSkill();
	}
	
	public int CompareTo(SkillButton other)
	{
		// The order is ascending by buttonIndex, as List.Sort uses it.
		return buttonIndex.CompareTo(other.buttonIndex);
	}

    public void TriggerSkill()
    {
		// Without a hero controller, clicks do nothing.
		if (heroControl != null) {
	        bool pressed = heroControl.PressedSkillButton(spIndex);

	        // If the controller refuses the press, the button is still triggered with false once
	        // that skill's timer is at or below zero.
	        if (pressed)
	        {
	            filledButton.FillDuration = heroControl.SpCoolDownTimer[spIndex];

	            if (skillActivedHandler != null)
	                skillActivedHandler(spIndex);
	        }
	        else if (heroControl.SpCoolDownTimer[spIndex] <= 0)
	            filledButton.TriggerButton(false);
		}
    }
}
