/*
 * Supplies an in-memory list as the data that the inherited cached grid controller serves, with
 * items as its cache name.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using zenvavo.WebHelper;

namespace zenvavo.Example;

public record Item(int Id, string Name);

/// <summary>
/// Serves the example's list to a grid: GET /api/items/GetData?key=...
/// </summary>
[Route("api/items/[action]")]
public class ItemsController(IHttpContextAccessor httpContextAccessor, IMemoryCache memoryCache, IConfiguration configuration)
    : GridApiCachedController<Item>(httpContextAccessor, memoryCache, configuration)
{
    public override string GridMemoryCacheName => "items";

    /// <summary>
    /// Ids run from 1 to 20, so a name filter containing "1" matches 1 and 10 to 19, eleven items.
    /// </summary>
    protected override IEnumerable<Item> GetDataDb() => Enumerable.Range(1, 20).Select(id => new Item(id, $"item {id}"));
}
