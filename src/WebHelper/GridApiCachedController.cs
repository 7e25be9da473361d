/*
 * Adds a data method that takes the record list from GetRecords and runs it through
 * DataSourceLoader, so the filtering, sorting and paging in the load options apply to the
 * in-memory list.
 */
using DevExtreme.AspNet.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;

namespace zenvavo.WebHelper;

public abstract class GridApiCachedController<T> : GridApiCachedControllerWithoutAction<T>
{
    public object GetData(DataSourceLoadOptions loadOptions, bool cache, bool requireTotalCount = false) => DataSourceLoader.Load(GetRecords(cache, requireTotalCount), loadOptions);

    public GridApiCachedController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration) : base(httpContextAccessor, memoryCache, configuration) { }
}
