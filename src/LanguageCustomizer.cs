using UnityEngine;

[RequireComponent(typeof(tk2dTextMesh))]
public class LanguageCustomizer : MonoBehaviour 
{
	public string key;
	
	public tk2dFontData[] fontSets;
	
	/// <summary>
	/// Indexed like Localization.languages. A language with no entry leaves the position unchanged.
	/// </summary>
	public Vector3[] relativePositions;
	
	/// <summary>
	/// Applied as localScale, indexed like Localization.languages.
	/// </summary>
	public Vector3[] fontSizes;
	
	Vector3 originalPosition;
	
	// Localization language this label is currently localized for.
	string mLanguage;
	
	// Whether the label has been localized at least once.
	bool mStarted = false;
	
	/// <summary>
	/// Offsets are always added to the position captured here, so switching languages does not
	/// accumulate them.
	/// </summary>
	void Awake() { originalPosition = transform.localPosition; }

	// we need to localize the widget when enabled, and subscribe to the 
	// localize event.
	void OnEnable()	{
		EventsManager.onLocalize += OnLocalize;
		// OnEnable runs before Start. The first localization is left to Start, and this only
		// re-localizes on later enables.
		if (mStarted && Localization.instance != null){
			OnLocalize( Localization.instance );
		}
	}

	// unsubscribe from the event when no longer active
	void OnDisable() {
		EventsManager.onLocalize -= OnLocalize;
	}

	// need to localize the first time we get instantiated, should we need to.
	void Start() {
		mStarted = true;
		
		if (Localization.instance != null){
			OnLocalize( Localization.instance );
		}
	}
	
	// helper function to find the index of language from its name string
	private int FindLanguageIndex(string languageName, Localization loc)
	{
		for(int i = 0; i < loc.languages.Length; i++)
		{
			if(languageName == loc.languages[i].name)
				return i;
		}
		return -1;
	}
	
	public void RefreshWidget()
	{
		tk2dTextMesh mLabel = GetComponent<tk2dTextMesh>();
		// Always re-reads the text. Font, scale and position are not updated here.
		string val = string.IsNullOrEmpty(key) ? string.Empty : Localization.instance.Get(key);
		
		if(mLabel != null)
		{
			mLabel.text = val.Replace("\\n", "\n");
			mLabel.Commit();
		}
	}

	// localize this widget!
	void OnLocalize( Localization loc ) {
		// An event for the language already shown is ignored.
		if (mLanguage != loc.currentLanguage) {
			tk2dTextMesh mLabel = GetComponent<tk2dTextMesh>();
			
			// support literal localization
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) &&
				mLabel != null ) {
				key = mLabel.text;
			}
			string val = string.IsNullOrEmpty(key) ? string.Empty : loc.Get(key);

			mLanguage = loc.currentLanguage;

			if(mLabel != null)
			{
				// Turns literal backslash-n sequences from the table into real line breaks.
				mLabel.text = val.Replace("\\n", "\n");
				
				int langIndex = FindLanguageIndex(mLanguage, loc);
				
				if(langIndex != -1)
				{
					// fonts need to be overriden as well, as different language uses different set of fonts.
					// FontSet array is in same order as Language array!
					if(fontSets.Length == 0)
					{
						mLabel.font = Localization.instance.fontSets[langIndex];
					}
					else if(langIndex < fontSets.Length && fontSets[langIndex] != null)
					{
						mLabel.font = fontSets[langIndex];
					}
					
					if(langIndex < fontSizes.Length)
						mLabel.transform.localScale = fontSizes[langIndex];
					
					if(langIndex < relativePositions.Length)
						mLabel.transform.localPosition = originalPosition + relativePositions[langIndex];
				}
			}
			
			mLabel.Commit();
		}
	}
}
