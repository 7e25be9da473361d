using Microsoft.AspNetCore.Http;

namespace zenvavo.WebHelper.Middleware;

/// <summary>
/// Custom exception to return a result from the Web API.
/// </summary>
public class HttpResponseException : Exception
{
    /// <summary>
    /// Gets or sets value of the HTTP response
    /// </summary>
    public object Value { get; set; }

    /// <summary>
    /// Gets or sets HTTP status code of the response
    /// </summary>
    public int Status { get; set; } = StatusCodes.Status500InternalServerError;
}
