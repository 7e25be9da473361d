// Stand-in for the DevExtreme.AspNet.Data package, which the registry here does not serve:
// the load options that a grid sends.
using System.Text.Json;

namespace DevExtreme.AspNet.Data;

public class DataSourceLoadOptionsBase
{
    public int Skip { get; set; }
    public int Take { get; set; }
    public bool RequireTotalCount { get; set; }
    public SortingInfo[]? Sort { get; set; }
    /// <summary>
    /// One condition such as ["name","=","x"], or conditions joined by "and".
    /// </summary>
    public JsonElement? Filter { get; set; }
}

public class SortingInfo
{
    public string Selector { get; set; } = "";
    public bool Desc { get; set; }
}
