// Stand-in for the DevExtreme.AspNet.Data package, which the registry here does not serve:
// filters, sorts and pages a list in memory.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace DevExtreme.AspNet.Data;

public class LoadResult
{
    public IEnumerable Data { get; set; } = Array.Empty<object>();
    /// <summary>
    /// Counted after filtering, when the options require it.
    /// </summary>
    public int? TotalCount { get; set; }
}

public static class DataSourceLoader
{
    public static LoadResult Load<T>(IEnumerable<T> source, DataSourceLoadOptionsBase options)
    {
        if (options.Filter is JsonElement filter)
            source = source.Where(item => Matches(item, filter));

        IOrderedEnumerable<T>? sorted = null;
        foreach (SortingInfo sort in options.Sort ?? [])
        {
            Func<T, object?> key = item => Value(item, sort.Selector);
            sorted = sorted == null
                ? sort.Desc ? source.OrderByDescending(key) : source.OrderBy(key)
                : sort.Desc ? sorted.ThenByDescending(key) : sorted.ThenBy(key);
        }
        List<T> items = (sorted ?? source).ToList();

        IEnumerable<T> page = items.Skip(options.Skip);
        if (options.Take > 0)
            page = page.Take(options.Take);
        return new LoadResult { Data = page.ToList(), TotalCount = options.RequireTotalCount ? items.Count : null };
    }

    static bool Matches(object? item, JsonElement filter)
    {
        if (filter[0].ValueKind == JsonValueKind.Array)
        {
            bool result = true;
            for (int i = 0; i < filter.GetArrayLength(); i++)
            {
                // Only groups joined by "and" are read here; DevExtreme.AspNet.Data also accepts
                // "or" groups, which this stub rejects.
                if (i % 2 == 0)
                    result &= Matches(item, filter[i]);
                else if (filter[i].GetString() != "and")
                    throw new NotSupportedException($"Filter operator {filter[i]} is not supported");
            }
            return result;
        }

        string value = Convert.ToString(Value(item, filter[0].GetString()!), CultureInfo.InvariantCulture) ?? "";
        string operand = filter[2].ValueKind == JsonValueKind.String ? filter[2].GetString()! : filter[2].GetRawText();
        // Only =, <> and contains are handled, as case-insensitive text comparisons; DevExtreme
        // also handles startswith, < and >, which throw here.
        return filter[1].GetString() switch
        {
            "=" => value.Equals(operand, StringComparison.OrdinalIgnoreCase),
            "<>" => !value.Equals(operand, StringComparison.OrdinalIgnoreCase),
            "contains" => value.Contains(operand, StringComparison.OrdinalIgnoreCase),
            var operation => throw new NotSupportedException($"Filter operation {operation} is not supported")
        };
    }

    static object? Value(object? item, string selector) =>
        (item?.GetType().GetProperty(selector, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
         ?? throw new ArgumentException($"Unknown selector {selector}")).GetValue(item);
}
