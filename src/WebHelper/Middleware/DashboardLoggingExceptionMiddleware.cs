namespace zenvavo.WebHelper.Middleware;

/// <summary>
/// Logs the exceptions that HttpResponseExceptionFilter passes on.
/// </summary>
public static class DashboardLoggingExceptionMiddleware
{
    /// <summary>
    /// Writes the exception, its message and stack, to the standard error output, where the host's log reads it.
    /// </summary>
    public static void LogError(Exception exception) => Console.Error.WriteLine(exception);
}
