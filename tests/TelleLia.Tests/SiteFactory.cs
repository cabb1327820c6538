/*
 * Runs the site in memory for tests, with its database, web root and mail pickup folder in one
 * temporary folder per factory, and sends every HttpClient's requests to the in-memory
 * OutsideServers host. Tests call Seed to write rows; Dispose stops both hosts before deleting the
 * folder.
 */
using System;
using System.IO;
using APDataLayer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace TelleLia.Tests
{
    /// <summary>The site over a temporary SQLite file and web root, its HttpClients answered by the stand-in in stubs/.</summary>
    public class SiteFactory : WebApplicationFactory<Program>
    {
        /// <summary>
        /// The GUID suffix gives each factory its own folder, so separate factories do not share a
        /// database file.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "tellelia-tests-" + Guid.NewGuid().ToString("N"));

        public WebApplicationFactory<OutsideServers> StandIn { get; } = new WebApplicationFactory<OutsideServers>();

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            Directory.CreateDirectory(Path.Combine(Folder, "wwwroot"));
            builder.UseSetting("ConnectionStrings:DefaultConnection", "Data Source=" + Path.Combine(Folder, "test.db"));
            builder.UseSetting("Configration:PickupDirectory", Path.Combine(Folder, "mail"));
            builder.UseWebRoot(Path.Combine(Folder, "wwwroot"));
            // The handler factory runs only when a client's handler is built, so StandIn's server
            // starts on first use.
            builder.ConfigureServices(services => services.ConfigureHttpClientDefaults(http =>
                http.ConfigurePrimaryHttpMessageHandler(() => StandIn.Server.CreateHandler())));
        }

        public void Seed(Action<DatabaseContext> seed)
        {
            // The scope disposes the context once SaveChanges has written the seeded rows.
            using var scope = Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<DatabaseContext>();
            seed(context);
            context.SaveChanges();
        }

        protected override void Dispose(bool disposing)
        {
            StandIn.Dispose();
            base.Dispose(disposing);
            // Deleting after base.Dispose lets the site stop before its database file is removed.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }
}
