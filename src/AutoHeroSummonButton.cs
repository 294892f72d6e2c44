/*
 * Drives a summon button that shows a unit's short icon, summons through the inherited summon
 * control when clicked, and then runs a fill cooldown. CoolDownButton loads the timer and starts
 * the fill. FixedUpdate counts the timer down and restarts the background color tween when it runs
 * out. LockButton hides the icon, deactivates the object and turns off the tween, the stick
 * sprites and the background.
 */
using static Manager;
using UnityEngine;

public class AutoHeroSummonButton : SummonButton
{
    [SerializeField]
    private UISprite bg;
    [SerializeField]
    private UISprite[] stickImage;

    private float coolDownTimerLimit;
    private float coolDownTimer;

    private TweenColor tweenBGColor;

    /// <summary>
    /// Three colors, each noted with its hex value; readonly fixes the array reference, but its
    /// elements can still be reassigned.
    /// </summary>
    public readonly Color[] HERO_ICON_COLOR = {
		new Color(0.88235295f,0.101960786f,0f),  //E11A00
		new Color(0.8039216f,0.45490196f,0.09803922f), //CD7419
		new Color(0f,0.65882355f,0.7411765f),  //00A8BD 
    };

    private Color[] HERO_ICON_TO_COLOR = {
		new Color(1f,0.11372549f,0f),  //FF1D00
		new Color(1f,0.5372549f,0.06666667f), //ff8911 
		new Color(0f,0.58431375f,0.9843137f),  //0095fb
	};

    /// <summary>
    /// FixedUpdate reads this tween without a null check when a cooldown ends, so it must be
    /// assigned before CoolDownButton is first called.
    /// </summary>
    public TweenColor TweenBGColor
    {
        get { return tweenBGColor; }
        set { tweenBGColor = value; }
    }

    /// <summary>
    /// Seconds that CoolDownButton copies into both the countdown and the fill duration.
    /// </summary>
    public float CoolDownTimerLimit
    {
        get { return coolDownTimerLimit; }
        set { coolDownTimerLimit = value; }
    }

    override public void Awake()
    {
        base.Awake();
        // Presses start off here, and OnClick turns them off again after each successful summon.
        filledButton.AllowPress = false;

    }

    override public void LockButton()
    {
        this.HideIcon();
        this.gameObject.active = false;

        if (this.tweenBGColor != null)
        {
            this.tweenBGColor.enabled = false;
        }
        for (int i = 0; i < stickImage.Length; i++)
        {
            this.stickImage[i].enabled = false;
        }

        this.bg.enabled = false;
    }

    override public void SetupButton(Definition unitDef)
    {
        if (this.mpLabel != null)
        {
            // A missing requireMP key reads as null here, so the label keeps its current text
            // rather than being cleared.
            if (unitDef.AttributeMap["requireMP"] != null)
            {
                this.mpLabel.text = unitDef.GetAttributeValue("requireMP");
            }

        }

        // Both the on and off images and every filled-button state use the same shortIcon, so the
        // look does not change between normal, hover, pressed and disabled.
        this.buttonOnImageName = unitDef.GetAttributeValue("shortIcon");
        this.buttonOffImageName = unitDef.GetAttributeValue("shortIcon");
        filledButton.normalSprite = this.buttonOnImageName;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.fillTarget.spriteName = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;
        filledButton.target.MakePixelPerfect();

        bg.spriteName = unitDef.GetAttributeValue("iconBase");
    }

    override public void FixedUpdate()
    {
        // Cool down the summon button
        if (coolDownTimer > 0)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step. With a 0.02 s step, a 5 s
            // limit ends after 250 steps; after that this block stops running until CoolDownButton
            // reloads the timer.
            coolDownTimer -= Time.deltaTime;
            if (coolDownTimer <= 0)
            {
                // The enabled check keeps a tween that is already playing from being reset.
                if (!this.tweenBGColor.enabled)
                {
                    this.tweenBGColor.Reset();
                    this.tweenBGColor.enabled = true;
                }
            }
            
        }
    }

    void UpdateSpriteAlpha(float value)
    {
    }

    override public void OnClick()
    {
        if (enabled && summonControl != null)
        {
            // A null result means no summon happened, and the button is left as it was.
            GameObject ally = summonControl.PressedSummonButton(summonIndex, coolDownTimerIndex);

            if (ally != null)
            {
                filledButton.AllowPress = false;
                filledButton.TriggerButton(false);
            }
        }
    }

    /// <summary>
    /// Timer and fill share one duration, so the fill finishes when FixedUpdate's countdown does.
    /// </summary>
    public void CoolDownButton(object sender)
    {
        coolDownTimer = coolDownTimerLimit;
        filledButton.FillDuration = coolDownTimer;
        filledButton.TriggerButton(true);
    }

    override public void DisableButton(bool disable)
    {
        base.DisableButton(disable);
    }
}
