/*
 * Holds translated strings keyed by language and key; the indexer looks up the key for the
 * language fixed at construction and returns an empty string when no entry exists.
 */
namespace zenvavo.WebLogin.Helper;

public abstract class TranslationAbstract
{
    protected readonly Dictionary<(Language lang, string key), string> _values = new();
        
    protected TranslationAbstract(Language language)
    {
        SelectedLanguage = language;
    }
        
    public Language SelectedLanguage { get; }
        
    public string this[string key] => _values.TryGetValue((SelectedLanguage, key), out string value) ? value : "";
        
    public enum Language
    {
        Russian, English
    }
}
