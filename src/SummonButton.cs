/*
 * Ally summon button. Awake puts it in a cooldown group with the UIFilledButtons under its parent
 * and clears its label. SetupButton shows a unit's icon and required MP and stores its cooldown. A
 * click asks the summon controller for a unit using summonIndex and coolDownTimerIndex, then
 * passes any created object to summonHandler. LockButton shows a locked sprite; EmptyButton hides
 * the button and stops it summoning. Its main methods are virtual so subclasses can replace them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SummonButton : MonoBehaviour
{
	public delegate void SummonHandler(GameObject ally);
	public SummonButton.SummonHandler summonHandler;
	
	protected string buttonOnImageName = string.Empty;
	protected string buttonOffImageName = string.Empty;
	/// <summary>
	/// -1 is the starting value, and LockButton and EmptyButton both set it back to -1.
	/// </summary>
	public int summonIndex = -1;
	public int coolDownTimerIndex;
	
	public float coolDownTime;
	
	#region Public Function
	public int SummonIndex
	{
		get{return summonIndex;}
		set{summonIndex = value;}
	}
	
	public HutongGames.PlayMaker.Actions.SummonControl summonControl;
	
	/// <summary>
	/// Only EmptyButton sets this, and nothing in this class clears it, so once emptied SummonUnit
	/// always returns null.
	/// </summary>
	private bool isEmpty;
	
	#endregion
	
	#region UI components
	
	protected UIFilledButton filledButton;
	public UIFilledButton FilledButton
	{
		get{return filledButton;}
		set{filledButton = value;}
	}
	
	[SerializeField] protected UILabel mpLabel;
	[SerializeField] protected UISprite mpBG;
	[SerializeField] protected UISprite summonBG;
    [SerializeField] protected UISprite debuffIcon;
    [SerializeField] protected TweenAlpha debuffTweenAlpha;
	
	protected string originalText;
	
	
	#endregion
	#region Private funtions
	public virtual void Awake()
	{
		filledButton = GetComponent<UIFilledButton>();

		// The group holds this button and the UIFilledButtons of its siblings under the same
		// parent.
		filledButton.CoolDownGroup = new List<UIFilledButton>(filledButton.transform.parent.GetComponentsInChildren<UIFilledButton>());
		
		if(filledButton.Label == null)
			filledButton.Label = GetComponentInChildren<UILabel>();
		
		filledButton.Label.text = string.Empty;
		
		filledButton.fillTarget.fillAmount = 0;
		originalText = filledButton.Label.text;
	}
	
	/// <summary>
	/// Changes the tint to 0.7 grey or white and reapplies the on sprite as the normal and hover
	/// sprite.
	/// </summary>
	public virtual void DisableButton(bool disable)
	{
        if (disable)
        {
            filledButton.target.color = new Color(0.7f, 0.7f, 0.7f);
        }
        else
        {
            filledButton.target.color = new Color(1f, 1f, 1f);
        }
		
        filledButton.normalSprite = buttonOnImageName;
        filledButton.hoverSprite = buttonOnImageName;
        filledButton.target.spriteName = filledButton.normalSprite;
        filledButton.target.MakePixelPerfect();
	}
	
    public void PlayDebuffEffect(bool trigger)
    {
        debuffIcon.enabled = trigger;
        debuffTweenAlpha.Reset();
        debuffTweenAlpha.enabled = trigger;
    }
	
	public virtual void LockButton()
	{
		summonIndex = -1;
		
		// The locked sprite replaces the on name, so DisableButton keeps showing it until
		// SetupButton sets an icon again.
		buttonOnImageName = "locked_82";
		ApplySpriteToButton(buttonOnImageName);

		// A locked slot gets a darker 0.5 grey background, and its MP cost is hidden.
		summonBG.color = new Color(0.5f, 0.5f, 0.5f);
		mpLabel.enabled = false;
		mpBG.enabled = false;
		
		gameObject.active = true;
	}
	
	public virtual void EmptyButton()
	{
		summonIndex = -1;
		
		HideIcon();
		
		isEmpty = true;
	}
	
	public virtual void SetupButton(Definition unitDef)
    {
		// Without an icon attribute, the previous sprite names are kept.
		if (unitDef.GetAttributeValue("icon") != null) {
			buttonOnImageName = unitDef.GetAttributeValue("icon");
			buttonOffImageName = unitDef.GetAttributeValue("icon") + "_off";
		}

		ApplySpriteToButton(buttonOnImageName);
		
		// The MP cost is shown exactly as written in the definition.
		mpLabel.text = unitDef.GetAttributeValue("requireMP");
		// float.Parse throws if coolDownTime is missing or not a number.
		coolDownTime = float.Parse(unitDef.GetAttributeValue("coolDownTime"));
		// The background goes back to white, undoing LockButton's grey.
		summonBG.color = new Color(1f, 1f, 1f);
	}

    /// <summary>
    /// Unlike the skill button's version, this also hides the MP label and its background.
    /// </summary>
    protected void HideIcon()
    {
        filledButton.enabled = false;
        filledButton.target.enabled = false;
        filledButton.fillTarget.enabled = false;
        mpLabel.enabled = false;
        mpBG.enabled = false;
    }

    private void ApplySpriteToButton(string spriteName)
    {
        filledButton.normalSprite = spriteName;
        filledButton.hoverSprite = filledButton.normalSprite;
        filledButton.disabledSprite = filledButton.normalSprite;
        filledButton.pressedSprite = filledButton.normalSprite;
        filledButton.target.spriteName = filledButton.normalSprite;
        filledButton.target.MakePixelPerfect();
    }
	
    public virtual void FixedUpdate()
    {
    }
	
	public virtual void OnClick()
	{
		SummonUnit();
	}
	
	public GameObject SummonUnit()
	{
		// A disabled, emptied or controller-less button returns null without summoning.
		if (enabled && !isEmpty && (summonControl != null)) {
	 		GameObject unitObj = summonControl.PressedSummonButton(summonIndex, coolDownTimerIndex);
	        // The handler is told only when the controller actually created a unit.
	        if(unitObj != null && summonHandler != null)
	            summonHandler(unitObj);
			return unitObj;
        }
	    return null;
	}
	
	#endregion
}
