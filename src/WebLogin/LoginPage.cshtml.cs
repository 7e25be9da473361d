/*
 * Handles cookie sign-in. LoginPageModel keeps process-wide static settings and the user table,
 * and LoginApiController reads them on each request. A POST to /webapi/login first checks that
 * both fields are present. It then matches the credentials against one fixed account or the Users
 * dictionary and issues an authentication cookie when they match. Every outcome answers HTTP 200,
 * so the client tells success from failure by the body: "ok" or a translated message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using zenvavo.WebLogin.Helper;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zenvavo.WebLogin
{
    public class LoginPageModel : PageModel
    {
        /// <summary>
        /// Shared by every page and controller instance, and read in their constructors, so a
        /// change only affects objects built afterwards.
        /// </summary>
        public static TranslationAbstract.Language Language { get; set; } = TranslationAbstract.Language.English;

        public TranslationLogin Translation { get; }

        public LoginPageModel()
        {
            Translation = new TranslationLogin(Language);
        }

        public void OnGet()
        {

        }

        public static string AuthLogCategory { get; set; }
        public static string AuthLogName { get; set; }
        /// <summary>
        /// Keys must be stored lowercase, because the login endpoint lowercases the submitted name
        /// before the lookup.
        /// </summary>
        public static Dictionary<string, string> Users = new Dictionary<string, string>();
    }

    public class LoginApiController : ControllerBase
    {
        private readonly IHttpContextAccessor _contextAccessor;
        public TranslationLogin Translation { get; }

        public LoginApiController(IHttpContextAccessor contextAccessor)
        {
            _contextAccessor = contextAccessor;
            Translation = new TranslationLogin(LoginPageModel.Language);
        }

        [HttpPost]
        [Route("/webapi/login")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> OnLoginAsync(string login, string password, bool? rememberme)
        {
            // These checks also keep a null login from reaching the Equals and ToLower calls
            // below.
            if (string.IsNullOrEmpty(login))
            {
                return Ok(Translation["loginempty"]);
            }
            if (string.IsNullOrEmpty(password))
            {
                return Ok(Translation["passwordempty"]);
            }

            // The fixed account matches its name case-insensitively and dictionary users match by
            // lowercased name, while passwords are always compared case-sensitively.
            if (ModelState.IsValid &&
            ((login.Equals("z", StringComparison.OrdinalIgnoreCase) && password.Equals("<PASSWORD>", StringComparison.Ordinal)) ||
            (LoginPageModel.Users.TryGetValue(login.ToLower(), out var passwordUsr) && passwordUsr == password)))
            {
                var userPrincipal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim>
                {
                    new Claim(ClaimTypes.NameIdentifier, login),
                }, CookieAuthenticationDefaults.AuthenticationScheme));

                // With rememberme null or false the cookie is not persistent and ends with the
                // browser session, though the ticket still expires 30 days after sign-in.
                await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme, userPrincipal, new AuthenticationProperties
                {
                    IsPersistent = rememberme ?? false,
                    ExpiresUtc = DateTime.UtcNow.AddDays(30),
                });
                return Ok("ok");
            }

            return Ok(Translation["loginpassincorrect"]);
        }

        /// <summary>
        /// Prefers the X-Real-IP header over the connection's remote address, and returns an empty
        /// string for that one specific address or on any exception.
        /// </summary>
        private string GetRequestIp()
        {
            try
            {
                var result = string.Empty;
                var ipHeader = Request.Headers.FirstOrDefault(x => x.Key == "X-Real-IP").Value.FirstOrDefault();
                if (!string.IsNullOrEmpty(ipHeader))
                {
                    result = ipHeader;
                }
                else
                {
                    result = _contextAccessor.HttpContext?.Connection?.RemoteIpAddress?.ToString();
                }
                if (result == "::ffff:172.17.0.1")
                {
                    result = string.Empty;
                }
                return result;
            }
            catch { }
            return "";
        }

        public class PostLoginData
        {
            public string? Login { get; set; }
            public string? Password { get; set; }
            public bool? Rememberme { get; set; }
        }
    }
}
