// Stands in for NGUI 2.x Localization: the string table of the current language.
// Written from the game's callers. A language is the text asset Resources/Localization/<language>.txt, one
// "key = value" per line ("\n" in a value stands for a line break). Changing the language sends OnLocalize(Localization)
// to every active object, as NGUI does.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Localization : MonoBehaviour
{
	const string DefaultLanguage = "English";

	static Localization mInstance;

	/// <summary>The available languages; each asset's name is the language's name. Filled from
	/// Resources/Localization when not set.</summary>
	public TextAsset[] languages;

	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	/// <summary>The scene's Localization, made (and kept across scene loads) when there is none.</summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				UnityEngine.Object[] found = FindObjectsOfType(typeof(Localization));
				if (found.Length > 0)
				{
					mInstance = (Localization)found[0];
				}
				else
				{
					GameObject go = new GameObject("Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
		if (languages == null || languages.Length == 0) languages = FindLanguages();
	}

	void OnDestroy()
	{
		if (mInstance == this) mInstance = null;
	}

	/// <summary>Name of the language in use ("English" at first). Setting it loads that language's strings and sends
	/// OnLocalize to every active object.</summary>
	public string currentLanguage
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage)) Load(DefaultLanguage);
			return mLanguage;
		}
		set
		{
			Load(value);
			Broadcast();
		}
	}

	/// <summary>The string for key in the current language; the key itself when the language has none.</summary>
	public string Get(string key)
	{
		if (string.IsNullOrEmpty(mLanguage)) Load(DefaultLanguage);
		string value;
		if (key != null && mDictionary.TryGetValue(key, out value)) return value;
		return key;
	}

	void Load(string language)
	{
		mLanguage = language;
		mDictionary = new Dictionary<string, string>();
		TextAsset asset = null;
		if (languages != null)
			foreach (TextAsset a in languages)
				if (a != null && a.name == language) asset = a;
		if (asset == null) asset = Resources.Load("Localization/" + language) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("Localization: no strings for language " + language);
			return;
		}
		foreach (string raw in asset.text.Split('\n'))
		{
			int eq = raw.IndexOf('=');
			if (eq <= 0) continue;
			string key = raw.Substring(0, eq).Trim();
			if (key.Length == 0) continue;
			mDictionary[key] = raw.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	void Broadcast()
	{
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(GameObject)))
			((GameObject)o).SendMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
	}

	static TextAsset[] FindLanguages()
	{
		List<TextAsset> found = new List<TextAsset>();
		string dir = Path.Combine(Runtime.ResourcesPath, "Localization");
		if (Directory.Exists(dir))
		{
			string[] files = Directory.GetFiles(dir, "*.txt");
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				TextAsset asset = Resources.Load("Localization/" + Path.GetFileNameWithoutExtension(file)) as TextAsset;
				if (asset != null) found.Add(asset);
			}
		}
		return found.ToArray();
	}
}
