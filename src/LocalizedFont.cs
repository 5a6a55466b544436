/*
 * Sets a UI Text's font size per language from an editable list of overrides. Awake subscribes to
 * Localization.OnLanguageLoaded and applies the current language at once, and each later language
 * load applies it again. OnDestroy removes the subscription so the event no longer reaches a
 * destroyed component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Norvelia;
using Norvelia.Core.Shared.Models.Client;

[RequireComponent(typeof(Text))]
public class LocalizedFont : MonoBehaviour
{
    //------------------------------------------------------------------------
    // PUBLIC                                                                                            
    //------------------------------------------------------------------------

    [SerializeField]
    public List<FontSizeOverride> SizeOverrides;

    //------------------------------------------------------------------------
    // PRIVATE                                                                                            
    //------------------------------------------------------------------------

    private Text _cachedText;

    //------------------------------------------------------------------------
    // PUBLIC PROPERTIES                                                                         
    //------------------------------------------------------------------------

    public Text text
    {
        get
        {
            if (_cachedText == null)
            {
                _cachedText = GetComponent<Text>();
            }
            return _cachedText;
        }
    }

    //------------------------------------------------------------------------
    // EVENTS                                                                                            
    //------------------------------------------------------------------------

    void Reset()
    {
        // Seeds the list with one Undefined entry holding the Text's current size, which
        // UpdateFont treats as the fallback.
        SizeOverrides = new List<FontSizeOverride>()
        {
            new FontSizeOverride() { Language = Languages.Undefined, Size = text.fontSize },
        };
    }

    void Awake()
    {
        Localization.OnLanguageLoaded += Localization_OnLanguageLoaded;
        // Applied right away so the text matches a language that was loaded before this component
        // subscribed.
        Localization_OnLanguageLoaded();
    }

    void OnDestroy()
    {
        Localization.OnLanguageLoaded -= Localization_OnLanguageLoaded;
    }

    void Localization_OnLanguageLoaded()
    {
        UpdateFont(Localization.CurrentLanguage);
    }

    public void UpdateFont(Languages language)
    {
        // Undefined entries set a fallback but the loop keeps going, while the first entry
        // matching the language wins and stops it. With [Undefined 14, L 18], language L gets 18
        // and any other gets 14; an Undefined entry placed after the match is never reached, and
        // an empty list leaves the size unchanged.
        foreach (var size in SizeOverrides)
        {
            if (size.Language == Languages.Undefined)
            {
                text.fontSize = size.Size;
            }

            if (size.Language == language)
            {
                text.fontSize = size.Size;
                break;
            }
        }
    }

    [System.Serializable]
    public class FontSizeOverride
    {
        [SerializeField]
        private Languages _language;

        [SerializeField]
        private int _size;

        public Languages Language
        {
            get { return _language; }
            set { _language = value; }
        }

        public int Size
        {
            get { return _size; }
            set { _size = value; }
        }
    }
}
