/*
 * Base API controller that keeps the injected memory cache, configuration and HTTP context
 * accessor for subclasses, and reads the caller's name-identifier claim once, at construction,
 * into UserName.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper;

public class GridApiAbstractController : ControllerBase
{
    protected IConfiguration _configuration;
    protected IMemoryCache _memoryCache;
        
    public GridApiAbstractController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration)
    {
        _memoryCache = memoryCache;
        _httpContextAccessor = httpContextAccessor;
            
        // A missing accessor, context, user or claim leaves UserName null instead of throwing.
        UserName = _httpContextAccessor?.HttpContext?.User?.FindFirst(ClaimTypes.NameIdentifier)?.Value;
        _configuration = configuration;
    }
        
    protected IHttpContextAccessor _httpContextAccessor { get; }
        
    public string UserName { get; }
}
