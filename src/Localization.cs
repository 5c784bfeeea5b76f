using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the texts of the current language, read from a "Key = Value" file in Resources named
/// after the language. Labels ask Get(key); a missing key returns the key itself.
/// </summary>
public class Localization : SingletonMonoBehaviour<Localization>
{
	public static Localization instance {
		get {
			return Instance;
		}
	}
	
	public string startingLanguage = "English";
	
	/// <summary>
	/// The language assets, in the same order as fontSets; labels find the current language's
	/// fonts by its position here.
	/// </summary>
	public TextAsset[] languages = new TextAsset[0];
	
	public tk2dFontData[] fontSets = new tk2dFontData[0];
	
	private Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	
	private string mLanguage;
	
	public string currentLanguage
	{
		get{
			return mLanguage;
		}
		set{
			TextAsset asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogError("Language file not found: " + value);
				return;
			}
			
			Load(asset.text);
			mLanguage = value;
			
			EventsManager.Localize(this);
			LocalizeLoaders();
		}
	}
	
	protected override void Awake ()
	{
		base.Awake();
		
		if (instance == this)
		{
			currentLanguage = startingLanguage;
		}
	}
	
	// Kept objects are enabled again after each scene loads, so the new scene's loaders are
	// localized here.
	void OnEnable ()
	{
		if (instance == this && !string.IsNullOrEmpty(mLanguage))
		{
			LocalizeLoaders();
		}
	}
	
	public string Get (string key)
	{
		string val;
		if (key != null && mDictionary.TryGetValue(key, out val))
		{
			return val;
		}
		return key;
	}
	
	// One "Key = Value" a line; blank lines and lines starting with "//" are skipped.
	void Load (string text)
	{
		mDictionary.Clear();
		foreach (string line in text.Split('\n'))
		{
			int index = line.IndexOf('=');
			if (index > 0 && !line.TrimStart().StartsWith("//"))
			{
				mDictionary[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
			}
		}
	}
	
	// LanguageLoader does not listen to the localize event, so it gets the message.
	void LocalizeLoaders ()
	{
		foreach (LanguageLoader loader in FindObjectsOfType(typeof(LanguageLoader)))
		{
			loader.SendMessage("OnLocalize", this);
		}
	}
}
