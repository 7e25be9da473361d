/*
 * Checks WebHelper both through the example host (API key check, the grid's filtered and paged
 * answer, logging of an action's exception) and directly, by building the key middleware, a grid
 * controller and a named controller around hand-made contexts and configuration. Each test gets
 * its own client on a host shared by the class.
 */
using System.Net;
using System.Security.Claims;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using zenvavo.WebHelper;
using zenvavo.WebHelper.Middleware;

namespace zenvavo.Tests;

public class WebHelperTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
{
    readonly HttpClient _client = factory.CreateClient();

    [Fact]
    public async Task Api_requests_need_a_known_key()
    {
        // A missing key gets 400 and an unknown key 401, while example-key, taken from the
        // example's configuration, reaches the controller.
        Assert.Equal(HttpStatusCode.BadRequest, (await _client.GetAsync("/api/items/GetData")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _client.GetAsync("/api/items/GetData?key=wrong")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await _client.GetAsync("/api/items/GetData?key=example-key")).StatusCode);
    }

    /// <summary>
    /// The next delegate answers 204, so a 204 means the middleware passed the request on, and any
    /// other code was set by the middleware itself.
    /// </summary>
    static ApiUserKeyValidatorsMiddleware KeyValidator(IConfiguration configuration) =>
        new(context => { context.Response.StatusCode = StatusCodes.Status204NoContent; return Task.CompletedTask; }, configuration);

    static Task<int> InvokeKeyValidator(Dictionary<string, string?> settings, string path, string query) =>
        InvokeKeyValidator(KeyValidator(new ConfigurationBuilder().AddInMemoryCollection(settings).Build()), path, query);

    static async Task<int> InvokeKeyValidator(ApiUserKeyValidatorsMiddleware middleware, string path, string query)
    {
        var context = new DefaultHttpContext();
        context.Request.Path = path;
        context.Request.QueryString = new QueryString(query);
        await middleware.Invoke(context);
        return context.Response.StatusCode;
    }

    [Fact]
    public async Task Api_key_rules_without_keys_at_the_root_and_with_a_single_key()
    {
        // With no keys configured, the test requires 400 for a missing key and 500 for any given
        // key, while the root path passes without one.
        Assert.Equal(400, await InvokeKeyValidator([], "/x", ""));
        Assert.Equal(500, await InvokeKeyValidator([], "/x", "?key=a"));
        Assert.Equal(204, await InvokeKeyValidator([], "/", ""));

        // With both a single ApiKey and an ApiKeys list set, only the single key is accepted and
        // the listed key gets 401.
        Dictionary<string, string?> both = new() { ["AppConfiguration:ApiKey"] = "single", ["AppConfiguration:ApiKeys:0"] = "listed" };
        Assert.Equal(204, await InvokeKeyValidator(both, "/x", "?key=single"));
        Assert.Equal(401, await InvokeKeyValidator(both, "/x", "?key=listed"));
    }

    /// <summary>
    /// Acts as its own source and provider: each key lookup signals Reading, then blocks until
    /// Release is set, holding a key load half done.
    /// </summary>
    class SlowConfiguration : ConfigurationProvider, IConfigurationSource
    {
        public readonly ManualResetEventSlim Reading = new(), Release = new();
        public SlowConfiguration() => Data["AppConfiguration:ApiKey"] = "single";
        public IConfigurationProvider Build(IConfigurationBuilder builder) => this;
        public override bool TryGet(string key, out string? value) { Reading.Set(); Release.Wait(); return base.TryGet(key, out value); }
    }

    [Fact]
    public async Task A_request_arriving_while_the_keys_load_waits_for_them()
    {
        var configuration = new SlowConfiguration();
        ApiUserKeyValidatorsMiddleware middleware = KeyValidator(new ConfigurationBuilder().Add(configuration).Build());

        // The first request starts loading the keys and stops inside the lookup, and the second
        // starts only once that has happened.
        Task<int> first = Task.Run(() => InvokeKeyValidator(middleware, "/x", "?key=single"));
        configuration.Reading.Wait();
        Task<int> second = Task.Run(() => InvokeKeyValidator(middleware, "/x", "?key=single"));
        // The 200 ms pause gives the second request time to answer early if it does not wait for
        // the keys; after the release both must pass.
        await Task.WhenAny(second, Task.Delay(200));
        configuration.Release.Set();

        Assert.Equal([204, 204], await Task.WhenAll(first, second) as IEnumerable<int>);
    }

    [Fact]
    public async Task Grid_serves_a_sorted_filtered_page_and_its_total()
    {
        string sort = Uri.EscapeDataString("[{\"selector\":\"id\",\"desc\":true}]");
        string filter = Uri.EscapeDataString("[\"name\",\"contains\",\"1\"]");

        using JsonDocument json = JsonDocument.Parse(await _client.GetStringAsync(
            $"/api/items/GetData?key=example-key&skip=1&take=3&requireTotalCount=true&sort={sort}&filter={filter}"));

        // Names containing 1 belong to items 1 and 10 to 19, eleven in all; sorted by id
        // descending they run 19, 18, 17, 16 and on, so skip 1 and take 3 give 18, 17, 16, and the
        // total of 11 is counted before paging.
        Assert.Equal([18, 17, 16], json.RootElement.GetProperty("data").EnumerateArray().Select(item => item.GetProperty("id").GetInt32()));
        Assert.Equal(11, json.RootElement.GetProperty("totalCount").GetInt32());
    }

    [Fact]
    public async Task An_action_exception_is_logged_to_standard_error_and_propagates()
    {
        // Console.Error is swapped for a StringWriter to capture the log, then put back in finally
        // so a failed assertion cannot leave it captured.
        var error = new StringWriter();
        TextWriter standardError = Console.Error;
        Console.SetError(error);
        try
        {
            string filter = Uri.EscapeDataString("[\"name\",\"startswith\",\"1\"]");
            HttpResponseMessage response = await _client.GetAsync($"/api/items/GetData?key=example-key&filter={filter}");

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        }
        finally
        {
            Console.SetError(standardError);
        }
        // Exception.ToString writes the type name, a colon and the message, which is the text
        // searched for.
        Assert.Contains("NotSupportedException: Filter operation startswith is not supported", error.ToString());
    }

    /// <summary>
    /// Only GetRecords is exercised, so the accessor and configuration are null; each load returns
    /// its own count, so a result shows which load produced it.
    /// </summary>
    class CountingGridController(IMemoryCache memoryCache) : GridApiCachedControllerWithoutAction<int>(null!, memoryCache, null!)
    {
        public int Loads;
        public bool UpdateNeeded;
        public override string GridMemoryCacheName => "counting";
        protected override IEnumerable<int> GetDataDb() => [++Loads];
        public override bool CheckIfUpdateNeeded() => UpdateNeeded;
    }

    [Fact]
    public void GetRecords_reloads_only_when_the_cache_rule_says_so()
    {
        // First call loads 1 and a second uncached call keeps it; asking for the total reloads to
        // 2, a cached call with the total keeps 2, and once an update is reported a cached call
        // loads 3.
        var controller = new CountingGridController(new MemoryCache(new MemoryCacheOptions()));

        Assert.Equal([1], controller.GetRecords(cache: false));
        Assert.Equal([1], controller.GetRecords(cache: false));
        Assert.Equal([2], controller.GetRecords(cache: false, requireTotalCount: true));
        Assert.Equal([2], controller.GetRecords(cache: true, requireTotalCount: true));
        controller.UpdateNeeded = true;
        Assert.Equal([3], controller.GetRecords(cache: true));
    }

    class NamedController(IHttpContextAccessor httpContextAccessor) : NamedAbstractController(httpContextAccessor);

    [Theory]
    [InlineData("anna", "anna")]
    [InlineData(null, "")]
    public void NamedAbstractController_puts_the_name_claim_or_empty_into_ViewData(string? name, string expected)
    {
        var httpContext = new DefaultHttpContext();
        if (name != null)
            httpContext.User = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, name)]));
        var controller = new NamedController(new HttpContextAccessor { HttpContext = httpContext });

        controller.OnActionExecuted(new ActionExecutedContext(new ActionContext(httpContext, new RouteData(), new ActionDescriptor()), [], controller));

        // The name claim's value lands in ViewData under UserName, or an empty string for a user
        // without one.
        Assert.Equal(expected, controller.ViewData["UserName"]);
    }
}
