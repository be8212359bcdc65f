using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>The example site in process, on a database file of its own.</summary>
    public class SiteFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// A new file name for each run keeps its database apart from other runs and leftover
        /// files.
        /// </summary>
        public string DatabasePath { get; } = Path.Combine(Path.GetTempPath(), "seomanager-tests-" + Guid.NewGuid().ToString("N") + ".db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:EPiServerDB", "Data Source=" + DatabasePath);
        }

        public HttpClient Client(string user = null)
        {
            // Redirects are not followed, so tests see the 301 or 302 itself.
            var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            if (user != null)
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + user)));
            return client;
        }

        public override async System.Threading.Tasks.ValueTask DisposeAsync()
        {
            await base.DisposeAsync();
            // Pooled connections can keep the file open and make the delete fail.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(DatabasePath);
        }
    }

    /// <summary>
    /// Classes in the "Site" collection share one site and run one after another, as they change
    /// shared settings and data.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFactory> { }
}
