/*
 * Drives the example host's login flow over HTTP: fetching the login page, posting credentials
 * with the page's antiforgery token, reading the plain-text answer and the authentication cookie,
 * and signing out. Redirects are not followed, so each test checks the redirect status and its
 * Location and Set-Cookie headers itself. A last test reads the Russian login texts directly from
 * TranslationLogin.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Testing;
using zenvavo.WebLogin.Helper;

namespace zenvavo.Tests;

public class LoginTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// xUnit builds a new test object for each test, so each test starts with a fresh client that
    /// holds no cookies and is signed out.
    /// </summary>
    readonly HttpClient _client = factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    async Task<HttpResponseMessage> PostLogin(string login, string password)
    {
        // The GET yields the form's token and leaves the matching antiforgery cookie in the
        // client, which the post then sends back.
        string page = await _client.GetStringAsync("/login");
        // The pattern expects the name, type and value attributes in that order; if the markup
        // changes, the match fails and the token is posted as an empty string.
        string token = Regex.Match(page, "__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)").Groups[1].Value;
        return await _client.PostAsync("/webapi/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["login"] = login, ["password"] = password, ["__RequestVerificationToken"] = token
        }));
    }

    [Fact]
    public async Task Login_page_shows_the_english_texts_and_a_token()
    {
        string page = await _client.GetStringAsync("/login");

        Assert.Contains("<title>Authorization</title>", page);
        Assert.Contains("Log into your profile", page);
        Assert.Contains("Remember me", page);
        Assert.Contains("name=\"__RequestVerificationToken\"", page);
    }

    [Theory]
    [InlineData("", "anna-password", "login not set")]
    [InlineData("anna", "", "password not set")]
    [InlineData("anna", "wrong", "login or password incorrect")]
    public async Task Login_answers_the_translated_message_when_refused(string login, string password, string answer)
    {
        HttpResponseMessage response = await PostLogin(login, password);

        // The answer is compared whole, so any change in wording fails the test, and a missing
        // Set-Cookie header shows that no sign-in took place.
        Assert.Equal(answer, await response.Content.ReadAsStringAsync());
        Assert.False(response.Headers.Contains("Set-Cookie"));
    }

    [Fact]
    public async Task A_user_signs_in_with_the_login_in_any_case_and_home_shows_the_name()
    {
        // The login is posted with a capital letter, so this passes only if logins match
        // regardless of case; the home page then shows the capitalised name, read through the
        // cookie the client kept.
        HttpResponseMessage response = await PostLogin("Anna", "anna-password");

        Assert.Equal("ok", await response.Content.ReadAsStringAsync());
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith(".AspNetCore.Cookies=CfDJ"));
        Assert.Contains("<p>Anna</p>", await _client.GetStringAsync("/"));
    }

    [Fact]
    public async Task Logout_signs_out_and_redirects_to_the_login_page()
    {
        // While signed out, /logout is itself challenged, and the cookie handler redirects to
        // /login with a ReturnUrl, given as an absolute URL.
        Assert.StartsWith("http://localhost/login?ReturnUrl=", (await _client.GetAsync("/logout")).Headers.Location?.ToString());
        await PostLogin("boris", "boris-password");

        // Once signed in, /logout redirects to the relative /login and empties the cookie, after
        // which the home page redirects again because the client is no longer signed in.
        HttpResponseMessage response = await _client.GetAsync("/logout");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/login", response.Headers.Location?.ToString());
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.StartsWith(".AspNetCore.Cookies=;"));
        Assert.Equal(HttpStatusCode.Redirect, (await _client.GetAsync("/")).StatusCode);
    }

    [Fact]
    public void Russian_texts_are_given_and_an_unknown_key_gives_empty()
    {
        // TranslationLogin is used without the host, and an unknown key gives an empty string
        // rather than an exception.
        var translation = new TranslationLogin(TranslationAbstract.Language.Russian);

        Assert.Equal("Войти", translation["login_button"]);
        Assert.Equal("", translation["unknown"]);
    }
}
