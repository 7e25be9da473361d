/*
 * Fills the shared table with the login page's labels and error messages in Russian and English,
 * so an instance built for either language returns matching text for each key through the indexer.
 */
using static zenvavo.WebLogin.Helper.TranslationAbstract;

namespace zenvavo.WebLogin.Helper;

public class TranslationLogin : TranslationAbstract
{
    public TranslationLogin(Language language) : base(language)
    {
        // Each key needs an entry per language; a key set for only one language reads as an empty
        // string in the other.
        _values[(Language.Russian, "login_header")] = "Авторизация";
        _values[(Language.English, "login_header")] = "Log into your profile";
        _values[(Language.Russian, "login")] = "Логин";
        _values[(Language.English, "login")] = "Login";
        _values[(Language.Russian, "password")] = "Пароль";
        _values[(Language.English, "password")] = "Password";
        _values[(Language.Russian, "rememberme")] = "Запомнить";
        _values[(Language.English, "rememberme")] = "Remember me";
        // Entries are assigned through the indexer, so a repeated key overwrites the earlier text
        // instead of throwing.
        _values[(Language.Russian, "login_button")] = "Войти";
        _values[(Language.English, "login_button")] = "Login";
        _values[(Language.Russian, "authorizationerror")] = "ошибка сервиса авторизации";
        _values[(Language.English, "authorizationerror")] = "authorization service error";
        _values[(Language.Russian, "login_title")] = "Авторизация";
        _values[(Language.English, "login_title")] = "Authorization";
        // These error texts are looked up by the same key for both languages, so callers pick the
        // key and the selected language picks the text.
        _values[(Language.Russian, "loginpassincorrect")] = "логин или пароль неверны";
        _values[(Language.English, "loginpassincorrect")] = "login or password incorrect";
        _values[(Language.Russian, "loginempty")] = "логин не задан";
        _values[(Language.English, "loginempty")] = "login not set";
        _values[(Language.Russian, "passwordempty")] = "пароль не задан";
        _values[(Language.English, "passwordempty")] = "password not set";
    }
}
