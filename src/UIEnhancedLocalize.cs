/*
 * Reapplies localized content to this object's UIWidget when the language changes. A label gets a
 * font loaded through a localized resource path, text looked up by key, and a per-language scale.
 * A sprite gets a localized atlas and sprite name. The last applied language is cached, so
 * repeated OnLocalize calls for the same language do nothing. Start and OnEnable both push the
 * current Localization instance through OnLocalize.
 */
using UnityEngine;
using System;
/// <summary>
/// Apply localization info on the specified labe.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/EnchancedLocalize")]
public class UIEnhancedLocalize : MonoBehaviour
{
	private string[] langOptions = {"English", "Japan", "zh_Hant" };


	public string atlasKey;
	public string AtlasKey
	{
		get { return atlasKey;}
		set { 
			// The prefix is added only once: "foo" becomes "ats_foo", while "ats_foo" stays as it
			// is. ImageKey and TextKey follow the same rule with their own prefixes.
			if (value.StartsWith("ats_"))			
				atlasKey = value;
			else
				atlasKey = "ats_"+value; 
		}
	}

	public string imageKey;
	public string ImageKey
	{
		get { return imageKey;}
		set { 
			if (value.StartsWith("img_"))			
				imageKey = value;
			else
				imageKey = "img_"+value; 
		}
	}

	public string textKey;
	public string TextKey
	{
		get { return textKey;}
		set { 
			if (value.StartsWith("txt_"))			
				textKey = value;
			else
				textKey = "txt_"+value; 
		}
	}
	public int[] lblSize;
	string mLanguage;

	bool mStarted = false;
		
	void OnLocalize (Localization loc)
	{
		if (mLanguage != loc.currentLanguage)
		{
			var widget	= GetComponent<UIWidget>();
			var lbl		= widget as UILabel;
			var sp		= widget as UISprite;

			// Only on the first localization, and only with no key set, the label's current text
			// becomes the key, so text authored in the editor serves as the lookup key.
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(textKey) && lbl != null) 
				textKey = lbl.text;

			if (lbl != null)
			{
				lbl.font = GetFontTexture( loc, lbl.font );
				// Without a text key, the widget's GameObject name is used as the key.
				string v = string.IsNullOrEmpty(textKey) ? loc.Get(widget.name) : loc.Get(textKey);
				lbl.text = v;	
				AdjustLangStyle(lbl);
			}
			else if (sp != null) 
			{
				sp.atlas = GetAtlasTexture( loc, sp.atlas );
				// Without an image key, the current sprite name is kept.
				string v = string.IsNullOrEmpty(imageKey) ? sp.spriteName : loc.Get(imageKey);
				sp.spriteName = v;
				sp.MakePixelPerfect();
			}

			mLanguage = loc.currentLanguage;
		}
	}

	UIFont GetFontTexture(Localization loc, UIFont originalFont)
	{
		try
		{
			// The font's name is itself looked up as a key, and the result is loaded from
			// Resources. A missing resource leaves go null, so GetComponent throws and the catch
			// keeps the original font. A loaded object with no UIFont returns null instead.
			GameObject go		= (GameObject)UnityEngine.Resources.Load( loc.Get(originalFont.name));
			return go.GetComponent<UIFont>();
		}
		catch ( System.Exception ex)
		{
			Debug.Log("** Exception : fail to load Font, key: " + originalFont.name + ", value: " + loc.Get(originalFont.name) +"\n" + NGUITools.GetHierarchy(gameObject));
		}
		
		return originalFont;

	}

	UIAtlas GetAtlasTexture(Localization loc, UIAtlas originalAtlas)
	{

		// With no atlas key the sprite keeps its atlas, whereas fonts are looked up every time.
		if(string.IsNullOrEmpty(atlasKey))
			return originalAtlas;

		try
		{
			GameObject go		= (GameObject)UnityEngine.Resources.Load( loc.Get(atlasKey));
			return go.GetComponent<UIAtlas>();
		}
		catch ( System.Exception ex)
		{
			Debug.Log("** Exception : fail to load Altas, key: " + atlasKey + ", value: " + loc.Get(atlasKey) );
		}
		
		return originalAtlas;

	}
	
	void OnEnable ()
	{
		if (mStarted && Localization.instance != null) OnLocalize(Localization.instance);
	}

	void Start ()
	{
		Manager.LoadManager();
		mStarted = true;
		string version = Manager.Version;
		if (Localization.instance != null) OnLocalize(Localization.instance);
	}

	private void AdjustLangStyle ( UILabel lbl)
	{
		// lblSize is matched by index to Localization.instance.languages, so entry i is the scale
		// for language i. With sizes {1, 2} and the second language active, the scale becomes (2,
		// 2, 2). Languages past lblSize's length keep the current scale.
		for (int i=0; i<lblSize.Length; i++)
		{
			if(Localization.instance.currentLanguage == Localization.instance.languages[i].name)
				this.transform.localScale = new Vector3(lblSize[i], lblSize[i], lblSize[i]);
		}
	}
}
