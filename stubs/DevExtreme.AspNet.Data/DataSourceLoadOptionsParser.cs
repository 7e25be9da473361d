// Stand-in for the DevExtreme.AspNet.Data package, which the registry here does not serve:
// reads the load options from the keys that a grid puts in the query string.
using System.Text.Json;

namespace DevExtreme.AspNet.Data.Helpers;

public static class DataSourceLoadOptionsParser
{
    public static void Parse(DataSourceLoadOptionsBase loadOptions, Func<string, string?> valueSource)
    {
        if (int.TryParse(valueSource("skip"), out int skip))
            loadOptions.Skip = skip;
        if (int.TryParse(valueSource("take"), out int take))
            loadOptions.Take = take;
        loadOptions.RequireTotalCount = bool.TryParse(valueSource("requireTotalCount"), out bool requireTotalCount) && requireTotalCount;

        string? sort = valueSource("sort");
        if (!string.IsNullOrEmpty(sort))
            loadOptions.Sort = JsonSerializer.Deserialize<SortingInfo[]>(sort, JsonSerializerOptions.Web);
        string? filter = valueSource("filter");
        if (!string.IsNullOrEmpty(filter))
            loadOptions.Filter = JsonSerializer.Deserialize<JsonElement>(filter);
    }
}
