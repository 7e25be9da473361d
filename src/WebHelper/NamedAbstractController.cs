/*
 * MVC base controller that exposes the caller's name-identifier claim as ContextUserName and
 * copies it into ViewData["UserName"] after each action.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zenvavo.WebHelper;

public abstract class NamedAbstractController : Controller
{
    public override void OnActionExecuted(ActionExecutedContext context)
    {
        base.OnActionExecuted(context);

        // Action results execute after this hook, so a returned view already sees the name.
        ViewData["UserName"] = ContextUserName;
    }
        
        
    /// <summary>
    /// Empty rather than null when the accessor, context, user or claim is missing.
    /// </summary>
    public string ContextUserName => HttpContextAccessor?.HttpContext?.User?.FindFirst(ClaimTypes.NameIdentifier)?.Value ?? "";
        
    public NamedAbstractController(IHttpContextAccessor httpContextAccessor)
    {
        HttpContextAccessor = httpContextAccessor;
    }

    IHttpContextAccessor HttpContextAccessor { get; }
}
