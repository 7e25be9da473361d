/*
 * Page model that only a signed-in user may reach, with all behaviour inherited.
 */
using Microsoft.AspNetCore.Authorization;
using zenvavo.WebHelper;

namespace zenvavo.Example;

[Authorize]
public class IndexModel(IHttpContextAccessor httpContextAccessor) : NamedAbstractPageModel(httpContextAccessor)
{
}
