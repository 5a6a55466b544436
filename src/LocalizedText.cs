/*
 * Shows a localized string on the attached Text component. The string with id StringId is looked
 * up whenever the localization raises OnLanguageLoaded, and CachedString is used when the lookup
 * comes back empty. SetString applies the case flags, lets each FormatOverrides event rewrite
 * FormattedString, copies the result to the Text and picks a font size from SizeOverrides.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Norvelia.Core.Shared.Models.Client;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {

    [Serializable]
    public class FontSizeOverride {
        [SerializeField]
        private Languages _language;
        [SerializeField]
        private int _size;

        public Languages Language {
            get { return _language; }
            set { _language = value; }
        }

        public int Size {
            get { return _size; }
            set { _size = value; }
        }
    }

    [Serializable]
    public class FormatOverride : UnityEvent<LocalizedText> { }

    public int StringId;
    public String CachedString = String.Empty;
	public Boolean ToUpper;
	public Boolean ToLower;
	public Boolean CapitalizeFirstLetter;
	public Boolean TitleCase;
	public String FormattedString = String.Empty;

    [SerializeField]
    public List<FormatOverride> FormatOverrides;

    [SerializeField]
    public List<FontSizeOverride> SizeOverrides;

    private Text _cachedText;
    public Text text {
        get {
            if (_cachedText == null) {
                _cachedText = GetComponent<Text>();
            }
            return _cachedText;
        }
    }

    /// <summary>
    /// Unity calls this when the component is added or reset in the editor; it seeds an English
    /// entry from the Text's current size, which SetString uses as the fallback size.
    /// </summary>
    void Reset() {
        FormatOverrides = new List<FormatOverride>();
        SizeOverrides = new List<FontSizeOverride> { 
            new FontSizeOverride { Language = Languages.ENGLISH, Size = text.fontSize }
        };
    }

    /// <summary>
    /// Calling the handler right after subscribing fills the text even if a language loaded before
    /// this component woke.
    /// </summary>
    void Awake() {
        Norvelia.Localization.OnLanguageLoaded += Localization_OnLanguageLoaded;
        Localization_OnLanguageLoaded();
    }

    void OnDestroy() {
        Norvelia.Localization.OnLanguageLoaded -= Localization_OnLanguageLoaded;
    }

    void Localization_OnLanguageLoaded() {
        var tValue = Norvelia.Localization.Utils.GetString(StringId);
        // string value hasn't been loaded into localization yet
        if (tValue == String.Empty) {
            tValue = CachedString;
        }
        SetString(tValue, Norvelia.Localization.CurrentLanguage);
    }

    public void SetSource(int id) {
        StringId = id;
        Localization_OnLanguageLoaded();
    }

    public void SetString(String t, Languages language) {
		// The length guard keeps Substring(0, 1) from throwing on an empty string.
		if(t.Length > 0) {
			if(ToUpper) {
				t = t.ToUpper();
			}
			// Runs after ToUpper, so with both flags set the text ends lower case.
			if(ToLower) {
				t = t.ToLower();
			}
			if(CapitalizeFirstLetter) {
				t = t.Substring(0, 1).ToUpper() + t.Substring(1);
			}
			if(TitleCase) {
				t = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(t);
			}
		}
		FormattedString = t;
        if(FormatOverrides != null && FormatOverrides.Count > 0) {
            foreach(UnityEvent<LocalizedText> formatter in FormatOverrides) {
                if(formatter != null) {
                    formatter.Invoke(this);
                }
            }
        }
		// Formatters may have replaced FormattedString, so the Text gets their output, not t.
		text.text = FormattedString;
        // The English entry sets a size without stopping the loop, and a language match sets it
        // and stops. With English 20 and French 18, French gives 18 and a language without an
        // entry keeps 20.
        foreach (FontSizeOverride sizer in SizeOverrides)
        {
            if (sizer.Language == Languages.ENGLISH) {
                text.fontSize = sizer.Size;
            }
            if (sizer.Language == language)
            {
                text.fontSize = sizer.Size;
                break;
            }
        }
    }
}
