// Stands in for NGUI 2.x input pieces: UIImageButton, UIButton and UICamera's hover query.
// Written from the game's callers. Input reaches these as UICamera delivers it: the host sends OnHover/OnPress/OnClick
// to the clicked GameObject with SendMessage (which, as in Unity, also reaches disabled components; so each checks enabled).
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void Awake()
	{
		if (target == null) target = GetComponentInChildren<UISprite>();
		// Unset sprite names fall back to what the target shows.
		if (string.IsNullOrEmpty(normalSprite) && target != null) normalSprite = target.spriteName;
		if (string.IsNullOrEmpty(hoverSprite)) hoverSprite = normalSprite;
		if (string.IsNullOrEmpty(pressedSprite)) pressedSprite = normalSprite;
	}

	void OnHover(bool isOver)
	{
		if (enabled) Show(isOver ? hoverSprite : normalSprite);
	}

	void OnPress(bool pressed)
	{
		if (enabled) Show(pressed ? pressedSprite : normalSprite);
	}

	void Show(string sprite)
	{
		if (target == null) return;
		target.spriteName = sprite;
		target.MakePixelPerfect();
	}
}

public class UIButton : MonoBehaviour
{
	static readonly Color disabledColor = Color.grey;

	UIWidget mWidget;
	Color mDefaultColor;
	bool mInit;

	/// <summary>A disabled button has its collider turned off (so UICamera cannot hit it) and shows disabledColor.</summary>
	public bool isEnabled
	{
		set
		{
			Collider col = collider;
			if (col != null) col.enabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>Shows the normal or the disabled colour. NGUI fades unless immediate; the stand-in always sets it at once.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		Init();
		if (mWidget != null) mWidget.color = shouldBeEnabled ? mDefaultColor : disabledColor;
	}

	void Init()
	{
		if (mInit) return;
		mInit = true;
		mWidget = GetComponentInChildren<UIWidget>();
		mDefaultColor = mWidget != null ? mWidget.color : Color.white;
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>The object under the pointer, as the host reports it (null: none).</summary>
	public static GameObject hoveredObject;

	public static bool IsHighlighted(GameObject go)
	{
		return hoveredObject != null && hoveredObject == go;
	}
}
