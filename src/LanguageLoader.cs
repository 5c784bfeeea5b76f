/*
 * Shows localized content on a tk2d text mesh or, failing that, on a tk2d sprite. The key is
 * looked up in Localization and the result becomes either the mesh text or the sprite name. For
 * text, the index of the current language also picks a font, scale and position from the parallel
 * inspector arrays. OnLocalize does all of this once per language change and remembers the
 * language, while RefreshWidget redoes only the lookup.
 */
using UnityEngine;

public class LanguageLoader : MonoBehaviour
{
	public string key;
	public tk2dFontData[] fontSets;
	public Vector3[] positions;
	public Vector3[] fontSizes;
	
	string mLanguage;
	bool mStarted;
	
	void OnEnable()
	{
		if (mStarted && Localization.instance != null) OnLocalize(Localization.instance);
	}
	
	public void RefreshWidget()
	{
		tk2dTextMesh text = GetComponent<tk2dTextMesh>();
		tk2dSprite sprite = GetComponent<tk2dSprite>();
		
		string val = string.IsNullOrEmpty(key) ? string.Empty : Localization.instance.Get(key);
		if(text != null)
		{
			text.text = val;
			text.Commit ();
		}
		else if(sprite != null)
		{
			sprite.spriteId = sprite.collection.GetSpriteIdByName(val);
		}
		
	}
	
	void OnLocalize (Localization loc)
	{
		if (mLanguage != loc.currentLanguage)
		{
			tk2dTextMesh text = GetComponent<tk2dTextMesh>();
			tk2dSprite sprite = GetComponent<tk2dSprite>();
			
			// On the first localization with no key set, the mesh's authored text is taken as the
			// key, so a text mesh can be localized without filling in key.
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && text != null)
			{
				key = text.text;
			}
			
			string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);
	
			mLanguage = loc.currentLanguage;

			if (text != null)
			{
				text.text = val;

				int index = FindLanguageIndex(mLanguage, loc);
				if (index != -1)
				{
					// Each array is read only when it is long enough for this index, so the arrays
					// may be shorter than the language list; Commit runs only when the language
					// was found.
					if (index < fontSets.Length && fontSets[index] != null)
					{
						text.font = fontSets[index];	
					}
					if ( index < fontSizes.Length)
					{
						text.transform.localScale = fontSizes[index];
					}
					if ( index < positions.Length)
					{
						text.transform.localPosition = positions[index];
					}
					
					text.Commit ();
				}
			}
			else if (sprite != null)
			{
				sprite.spriteId = sprite.collection.GetSpriteIdByName(val);
			}
		}
	}
	
	// Find the index of the currently active language
	int FindLanguageIndex (string languageName, Localization loc)
	{
		for (int i = 0; i < loc.languages.Length; ++i)
		{
			// Returns the first language whose name matches, or -1 when none does, which skips the
			// per-language font, scale and position.
			if (languageName == loc.languages[i].name) return i;
		}
		return -1;
	}
}
