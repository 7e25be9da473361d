/*
 * Guards every request path except the root with a key query parameter that must match a
 * configured API key. It answers 400 when the parameter is absent, 500 when no key is configured
 * and 401 on a mismatch. Otherwise the request passes to the next middleware. Keys are read lazily
 * from configuration on first use.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper.Middleware;

public class ApiUserKeyValidatorsMiddleware
{
    private RequestDelegate _next { get; }
    private IConfiguration _configuration { get; }
    private readonly HashSet<string> _apiKeys = new();
    private bool _keysInitialized;

    private HashSet<string> ApiKeys
    {
        get
        {
            // The lock lets only one request perform the one-time load.
            lock (_apiKeys)
            {
                if (!_keysInitialized)
                {
                    // The flag is set before loading, so an empty configuration is never re-read;
                    // the set stays empty and each checked request carrying a key gets 500.
                    _keysInitialized = true;
                    string? singleKey = _configuration.GetSection("AppConfiguration")["ApiKey"];
                    // A single ApiKey takes precedence; the ApiKeys list is read only when ApiKey
                    // is null or empty.
                    if (!string.IsNullOrEmpty(singleKey))
                    {
                        _apiKeys.Add(singleKey);
                    }
                    else
                    {
                        // A list child without a value is added as an empty string.
                        foreach (string value in _configuration.GetSection("AppConfiguration").GetSection("ApiKeys")
                                     .GetChildren().Select(c => c.Value ?? ""))
                            _apiKeys.Add(value);
                    }
                }
                return _apiKeys;
            }
        }
    }

    public ApiUserKeyValidatorsMiddleware(RequestDelegate next, IConfiguration configuration)
    {
        _next = next;
        _configuration = configuration;
    }

    public async Task Invoke(HttpContext context)
    { 
        // A null path also counts as non-root and is checked.
        if (context.Request.Path.Value?.Equals("/") != true)
        {
            if (!context.Request.Query.ContainsKey("key"))
            {
                context.Response.StatusCode = StatusCodes.Status400BadRequest;
                await context.Response.WriteAsync("Url query parameter key is missing");
                return;
            }

            if (ApiKeys.Count == 0)
            {
                context.Response.StatusCode = StatusCodes.Status500InternalServerError;
                await context.Response.WriteAsync(
                    "API Key is missing (AppConfiguration.ApiKey or AppConfiguration.ApiKeys not set)");
                return;
            }

            string extractedApiKey = context.Request.Query["key"].ToString();
            if (!ApiKeys.Contains(extractedApiKey))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                await context.Response.WriteAsync("Invalid Key");
                return;
            }
        }

        await _next.Invoke(context);
    }
}
