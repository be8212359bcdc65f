// Stand-in for the CMS sign-in: HTTP Basic against the users listed in configuration ("Cms:Users":
// [{ "Name", "Password", "Email", "Roles": [...] }]), and the EPiServer.Security members the add-on calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace EPiServer.Security
{
    public class CmsUser
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public List<string> Roles { get; set; } = new List<string>();

        public static List<CmsUser> All(IConfiguration configuration) =>
            configuration.GetSection("Cms:Users").Get<List<CmsUser>>() ?? new List<CmsUser>();
    }

    public static class BasicSignIn
    {
        public const string SchemeName = "Basic";

        internal static void Add(IServiceCollection services)
        {
            services.AddAuthentication(SchemeName).AddScheme<AuthenticationSchemeOptions, Handler>(SchemeName, null);
            services.AddAuthorization();
        }

        private class Handler : AuthenticationHandler<AuthenticationSchemeOptions>
        {
            private readonly IConfiguration _configuration;

            public Handler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
                : base(options, logger, encoder) { _configuration = configuration; }

            protected override Task<AuthenticateResult> HandleAuthenticateAsync()
            {
                string header = Request.Headers.Authorization;
                if (header == null || !header.StartsWith(SchemeName + " ", StringComparison.OrdinalIgnoreCase))
                    return Task.FromResult(AuthenticateResult.NoResult());
                string pair;
                try { pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(SchemeName.Length + 1).Trim())); }
                catch (FormatException) { return Task.FromResult(AuthenticateResult.Fail("Bad header")); }
                var colon = pair.IndexOf(':');
                var user = colon < 0 ? null : CmsUser.All(_configuration)
                    .FirstOrDefault(u => u.Name == pair.Substring(0, colon) && u.Password == pair.Substring(colon + 1));
                if (user == null) return Task.FromResult(AuthenticateResult.Fail("Unknown user or wrong password"));
                var claims = new List<Claim> { new Claim(ClaimTypes.Name, user.Name) };
                claims.AddRange(user.Roles.Select(r => new Claim(ClaimTypes.Role, r)));
                var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
                return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
            }

            protected override Task HandleChallengeAsync(AuthenticationProperties properties)
            {
                Response.Headers.WWWAuthenticate = "Basic realm=\"CMS\"";
                return base.HandleChallengeAsync(properties);
            }
        }
    }

    public interface IPrincipalAccessor
    {
        IPrincipal Principal { get; }
    }

    [EPiServer.ServiceLocation.ServiceConfiguration(typeof(IPrincipalAccessor))]
    public class HttpContextPrincipalAccessor : IPrincipalAccessor
    {
        private readonly IHttpContextAccessor _accessor;
        public HttpContextPrincipalAccessor(IHttpContextAccessor accessor) { _accessor = accessor; }
        public IPrincipal Principal => (IPrincipal)_accessor.HttpContext?.User ?? new GenericPrincipal(new GenericIdentity(""), new string[0]);
    }

    public static class PrincipalInfo
    {
        public static IPrincipal CurrentPrincipal => EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IPrincipalAccessor>().Principal;
    }

    public class SecurityEntity
    {
        public SecurityEntity(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Searches the configured users and their roles.</summary>
    public abstract class SecurityEntityProvider
    {
        public abstract Task<IEnumerable<SecurityEntity>> SearchUsersByNameAsync(string partOfName);
        public abstract Task<IEnumerable<SecurityEntity>> SearchUsersByEmailAsync(string partOfEmail);
        public abstract Task<IEnumerable<SecurityEntity>> SearchRolesAsync(string partOfValue);
    }

    [EPiServer.ServiceLocation.ServiceConfiguration(typeof(SecurityEntityProvider))]
    public class ConfiguredSecurityEntityProvider : SecurityEntityProvider
    {
        private readonly IConfiguration _configuration;
        public ConfiguredSecurityEntityProvider(IConfiguration configuration) { _configuration = configuration; }

        private static bool Has(string value, string part) =>
            value != null && value.Contains(part ?? "", StringComparison.OrdinalIgnoreCase);

        private Task<IEnumerable<SecurityEntity>> Names(IEnumerable<string> names, string part) =>
            Task.FromResult<IEnumerable<SecurityEntity>>(names.Where(n => Has(n, part)).Distinct().Select(n => new SecurityEntity(n)).ToList());

        public override Task<IEnumerable<SecurityEntity>> SearchUsersByNameAsync(string partOfName) =>
            Names(CmsUser.All(_configuration).Select(u => u.Name), partOfName);

        public override Task<IEnumerable<SecurityEntity>> SearchUsersByEmailAsync(string partOfEmail) =>
            Names(CmsUser.All(_configuration).Where(u => Has(u.Email, partOfEmail)).Select(u => u.Name), "");

        public override Task<IEnumerable<SecurityEntity>> SearchRolesAsync(string partOfValue) =>
            Names(CmsUser.All(_configuration).SelectMany(u => u.Roles), partOfValue);
    }
}
