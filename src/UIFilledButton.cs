using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's button with a cooldown fill: fillTarget covers the icon (fill 1) and empties over
/// FillDuration once TriggerButton(true) starts it; TriggerButton(false) clears it at once. A click
/// starts the fill by itself while pressing is allowed. Buttons of a cooldown group fill together.
/// </summary>
public class UIFilledButton : MonoBehaviour
{
	public UISprite target;
	public UIFilledSprite fillTarget;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	private bool allowPress = true;
	private float fillDuration = 1f;
	private float fillTime;
	private bool isFilling;
	private UILabel label;
	private List<UIFilledButton> coolDownGroup = new List<UIFilledButton>();

	public bool AllowPress
	{
		get { return allowPress; }
		set { allowPress = value; }
	}

	public float FillDuration
	{
		get { return fillDuration; }
		set { fillDuration = value; }
	}

	public UILabel Label
	{
		get { return label; }
		set { label = value; }
	}

	public List<UIFilledButton> CoolDownGroup
	{
		get { return coolDownGroup; }
		set { coolDownGroup = value; }
	}

	public void TriggerButton(bool fill)
	{
		isFilling = fill;
		fillTime = 0f;
		if (fillTarget != null)
			fillTarget.fillAmount = fill ? 1f : 0f;
	}

	public void TriggerGroupButton(bool fill)
	{
		foreach (UIFilledButton button in coolDownGroup)
			button.TriggerButton(fill);
	}

	public void SetGroupFillDuration(float duration)
	{
		foreach (UIFilledButton button in coolDownGroup)
			button.FillDuration = duration;
	}

	public void RemoveButtonInCoolDownGroup(UIFilledButton button)
	{
		coolDownGroup.Remove(button);
	}

	public void OnClick()
	{
		if (enabled && allowPress && !isFilling)
			TriggerButton(true);
	}

	public void OnPress(bool isPressed)
	{
		if (enabled && target != null)
			target.spriteName = isPressed ? pressedSprite : normalSprite;
	}

	public void Update()
	{
		if (!isFilling)
			return;
		fillTime += Time.deltaTime;
		if (fillTime >= fillDuration)
		{
			isFilling = false;
			if (fillTarget != null)
				fillTarget.fillAmount = 0f;
		}
		else if (fillTarget != null)
		{
			fillTarget.fillAmount = 1f - fillTime / fillDuration;
		}
	}
}
