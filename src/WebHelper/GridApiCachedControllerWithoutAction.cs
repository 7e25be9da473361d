/*
 * Caches a grid's full record list in memory under GridMemoryCacheName for five minutes, reloading
 * from GetDataDb when bypassed, missing, expired or flagged by CheckIfUpdateNeeded; ClearGridCache
 * forces the next call to reload.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper;

public abstract class GridApiCachedControllerWithoutAction<T>(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration)
    : GridApiAbstractController(httpContextAccessor, memoryCache, configuration)
{
    protected DateTime LastUpdated = DateTime.MinValue;
    public abstract string GridMemoryCacheName { get; }
    protected abstract IEnumerable<T> GetDataDb();

    [NonAction]
    public List<T> GetRecords(bool cache, bool requireTotalCount = false)
    {
        // Caching is bypassed only when cache is false and requireTotalCount is true; e.g.
        // GetRecords(false) still serves the cached list.
        if (!requireTotalCount)
            cache = true;

        if (!cache ||
            !_memoryCache.TryGetValue(GridMemoryCacheName, out List<T>? records) ||
            CheckIfUpdateNeeded()
           )
        {
            LastUpdated = DateTime.Now;
            records = GetDataDb().ToList();
            _memoryCache.Set(GridMemoryCacheName, records, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromMinutes(5)));
        }
        return records!;
    }

    [NonAction]
    public virtual bool CheckIfUpdateNeeded() => false;

    protected void ClearGridCache() => _memoryCache.Remove(GridMemoryCacheName);
}
