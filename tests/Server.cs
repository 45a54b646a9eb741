using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

/// <summary>The catalogue server, started once in this process on a free 127.0.0.1 port.</summary>
public static class Server
{
    static WebApplication app;

    public static string Api
    {
        get
        {
            if (app == null)
            {
                app = CatalogServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
                app.Start();
            }
            return app.Urls.First() + "/api/";
        }
    }
}
