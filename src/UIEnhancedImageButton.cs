/*
 * Swaps the target sprite among the normal, hover, pressed and disabled names as NGUI sends hover
 * and press messages and as the component is enabled or disabled. The sprite is made pixel-perfect
 * after each change.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Enhanced Image Button")]
[ExecuteInEditMode]
public class UIEnhancedImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	void Start ()
	{
		// When no sprite was assigned, the first UISprite on this object or its children is used.
		if ( target == null )
			target = GetComponentInChildren<UISprite>();
	}

	private void OnHover ( bool isOver )
	{
		if ((target != null) && enabled)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	private void OnPress ( bool pressed )
	{
		if ((target != null) && enabled)
		{
			// Releasing returns to the normal sprite rather than the hover sprite, even while the
			// pointer is still over the button.
			target.spriteName = pressed ? pressedSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	void OnDisable ()
	{
		if (target != null)
		{
			target.spriteName = disabledSprite;
			target.MakePixelPerfect();
		}
	}

	void OnEnable ()
	{
		if (target != null)
		{
			target.spriteName = normalSprite;
			target.MakePixelPerfect();
		}
	}
}
