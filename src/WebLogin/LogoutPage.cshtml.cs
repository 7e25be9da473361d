/*
 * Signs the current user out of the default authentication scheme and redirects to the login page,
 * and only authenticated users can reach it.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zenvavo.WebLogin
{
    [Authorize]
    public class LogoutPageModel : PageModel
    {
        public async Task<IActionResult> OnGet()
        {
            await HttpContext.SignOutAsync();
            return new RedirectToPageResult("LoginPage");
        }
    }
}
