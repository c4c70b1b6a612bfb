// Replacement for the cultural centre's web API, which can't be had here. It serves every
// Api/WebApi/<Path> that src/Services/RestService.cs calls, with the same verbs, parameter names and
// reply shapes, from data kept in memory and seeded from data.json. It does the real work: checks
// logins, registers, filters and pages lists, counts likes, and stores orders, collections,
// comments, friends and messages.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DALVANIX.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var app = Build(args);
            app.Run();
        }

        /// <summary>Builds the server; it listens on 127.0.0.1:5080 unless --urls says otherwise.</summary>
        public static WebApplication Build(string[] args, Store store = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.ClearProviders();
            var app = builder.Build();
            Api.Map(app, store ?? Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json")));
            return app;
        }
    }
}
