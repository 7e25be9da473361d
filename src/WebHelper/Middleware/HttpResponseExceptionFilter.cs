using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace zenvavo.WebHelper.Middleware;

/// <summary>
/// Action filter that logs exceptions thrown by actions
/// </summary>
public class HttpResponseExceptionFilter : IActionFilter, IOrderedFilter
{
    /// <summary>
    /// Gets the order value for determining the order of execution of filters. Filters execute in
    /// ascending numeric value of the <see cref="Order"/> property.
    /// <para>
    ///     Defaults to <c>int.MaxValue - 10</c>.
    /// </para>
    /// </summary>
    public int Order { get; } = int.MaxValue - 10;

    /// <summary>
    /// Intentionally empty; only the after-action step is used.
    /// </summary>
    public void OnActionExecuting(ActionExecutingContext context)
    {
    }

    /// <summary>
    /// Only logs the exception. ExceptionHandled is left unset, so the exception still propagates.
    /// </summary>
    public void OnActionExecuted(ActionExecutedContext context)
    {
        if (context.Exception != null)
        {
            DashboardLoggingExceptionMiddleware.LogError(context.Exception);
        }
    }
}
