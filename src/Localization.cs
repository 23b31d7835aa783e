using System;
using System.Collections.Generic;

/// <summary>
/// The program's text tables. Each entry holds one text per language; the language is the
/// current ViewerSettings.Language, so after a language change the same entries give the texts
/// of the new language without reloading. The tables' contents come from a source that is not
/// part of this source tree, so they start empty.
/// </summary>
public sealed class Localization
{
    /// <summary>
    /// One localized text, with a version for each language.
    /// </summary>
    public sealed class CacheEntry
    {
        private readonly Dictionary<string, string> texts;

        /// <param name="texts">Text by language (a ViewerSettings.Language value).</param>
        public CacheEntry(Dictionary<string, string> texts)
        {
            this.texts = texts;
        }

        /// <summary>
        /// Returns the text in the current language, or an empty string when the entry has none
        /// in that language.
        /// </summary>
        public string GetText()
        {
            string text;
            if (this.texts.TryGetValue(AppContext.GetInstance().GetState().Language, out text))
            {
                return text;
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Captions, labels and messages, keyed by name (for example "s208").
    /// </summary>
    public Dictionary<string, CacheEntry> Entries = new Dictionary<string, CacheEntry>();

    /// <summary>
    /// Texts of the entry editor and the item list, keyed by number ("302").
    /// </summary>
    public Dictionary<string, CacheEntry> Texts = new Dictionary<string, CacheEntry>();

    /// <summary>
    /// Tool names, keyed by the tool's integer value.
    /// </summary>
    public Dictionary<string, CacheEntry> ToolNames = new Dictionary<string, CacheEntry>();

    /// <summary>
    /// Option menu texts, keyed by option index 0 to 27.
    /// </summary>
    public Dictionary<string, CacheEntry> OptionTexts = new Dictionary<string, CacheEntry>();

    /// <summary>
    /// Names of items and objects, keyed by their id.
    /// </summary>
    public Dictionary<int, CacheEntry> ItemNames = new Dictionary<int, CacheEntry>();

    /// <summary>
    /// Font name the overlay sets on its text builder (TextBuilder.SetFontName) for the slot labels.
    /// </summary>
    public CacheEntry SlotLabelFont = new CacheEntry(new Dictionary<string, string>());

    public Localization()
    {
    }

    /// <summary>
    /// Applies the current language to every registered panel, so the panels that take texts
    /// from these tables relabel themselves.
    /// </summary>
    public void ApplyTranslation()
    {
        foreach (DialogScreen panel in AppContext.Panels.Values)
        {
            panel.OnTranslationApplied();
        }
    }
}
