/*
 * Configures the example host: cookie sign-in that sends unauthenticated users to /login, sign-in
 * accounts read from the Users section, controllers whose exceptions pass through
 * HttpResponseExceptionFilter, and a key check for API requests.
 */
using Microsoft.AspNetCore.Authentication.Cookies;
using zenvavo.WebHelper.Middleware;
using zenvavo.WebLogin;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddHttpContextAccessor();
builder.Services.AddMemoryCache();
builder.Services.AddControllers(options => options.Filters.Add<HttpResponseExceptionFilter>());
// WebLogin's pages sit at its project root.
builder.Services.AddRazorPages(options => options.RootDirectory = "/");
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options => options.LoginPath = "/login");

LoginPageModel.Users = builder.Configuration.GetSection("Users").Get<Dictionary<string, string>>() ?? new();

var app = builder.Build();

// Only paths under /api go through the key check, and it runs ahead of authentication and
// authorization.
app.UseWhen(context => context.Request.Path.StartsWithSegments("/api"),
    api => api.UseMiddleware<ApiUserKeyValidatorsMiddleware>());
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapRazorPages();

app.Run();
