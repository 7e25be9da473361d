/*
 * Razor page base that exposes the caller's name-identifier claim as ContextUserName, or an empty
 * string when any part is missing, and stores it in ViewData["UserName"] before every page handler
 * runs, so the page can show it.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace zenvavo.WebHelper;

public abstract class NamedAbstractPageModel : PageModel
{
    public override void OnPageHandlerExecuting(PageHandlerExecutingContext context)
    {
        base.OnPageHandlerExecuting(context);
        ViewData["UserName"] = ContextUserName;
    }
        
    public string ContextUserName => HttpContextAccessor?.HttpContext?.User?.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? "";

    public NamedAbstractPageModel(IHttpContextAccessor httpContextAccessor)
    {
        HttpContextAccessor = httpContextAccessor;
    }

    private IHttpContextAccessor HttpContextAccessor { get; }
}
