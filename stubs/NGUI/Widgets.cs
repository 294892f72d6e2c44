// Stands in for NGUI 2.x widgets: UIWidget, UISprite, UIFilledSprite, UISlicedSprite, UILabel, UIFont, UIAtlas, UIPanel.
// Written from the game's callers. Nothing is drawn; the widgets keep the state the scripts set and read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	// Names as RewardPopup parses them from data (Enum.Parse, case-insensitive).
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	UIPanel mPanel;

	public Color color { get { return mColor; } set { mColor = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	/// <summary>The panel this widget is drawn by: the nearest UIPanel on it or above it.</summary>
	public UIPanel panel { get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; } }

	/// <summary>NGUI snaps the widget to whole pixels and its art's pixel size. The stand-in has no art or pixels,
	/// so it only rounds the local position to whole units.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), p.z);
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UIFilledSprite : UISprite
{
	[SerializeField] float mFillAmount = 1f;

	/// <summary>Part of the sprite shown, from 0 (none) to 1 (all).</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp(value, 0f, 1f); } }
}

public class UISlicedSprite : UISprite
{
}

public class UILabel : UIWidget
{
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mLineWidth = 0;

	public UIFont font { get { return mFont; } set { mFont = value; } }

	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>Width at which the text wraps; 0 means no wrapping.</summary>
	public int lineWidth { set { mLineWidth = value; } }
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None }

	/// <summary>Size of the printed text in units of the font's size (multiply by the label's scale for pixels).
	/// The stand-in's font is monospaced: every character is one unit wide, every line one unit high.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return new Vector2(0f, 0f);
		string[] lines = text.Split('\n');
		int widest = 0;
		foreach (string line in lines) widest = Math.Max(widest, line.Length);
		return new Vector2(widest, lines.Length);
	}
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name;
	}

	[SerializeField] List<Sprite> mSprites = new List<Sprite>();

	public List<Sprite> spriteList { get { return mSprites; } }
}

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange;

	/// <summary>Clipping area: center x, center y, width, height.</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>NGUI rebuilds the panel's draw calls here; the stand-in draws nothing, so there is nothing to rebuild.</summary>
	public void Refresh()
	{
	}
}
