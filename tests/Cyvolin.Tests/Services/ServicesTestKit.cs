using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Cyvolin.Services;
using CyvolinApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Cyvolin.Tests.Services
{
    /// <summary>These tests share Application.Current, App.SettingsService and the container, so they run alone.</summary>
    [CollectionDefinition("AppServices", DisableParallelization = true)]
    public class AppServicesCollection
    {
    }

    /// <summary>Settings kept in memory: every property reads back what was set.</summary>
    public class MemorySettings : DispatchProxy
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static ISettingsService Create(string api)
        {
            var settings = Create<ISettingsService, MemorySettings>();
            settings.ApiConnectionString = api;
            return settings;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string name = method.Name.Length > 4 ? method.Name.Substring(4) : method.Name;
            if (method.Name.StartsWith("set_"))
                values[name] = args[0];
            else if (method.Name.StartsWith("get_") && values.TryGetValue(name, out var value))
                return value;
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>stubs/CyvolinApi on 127.0.0.1 with a small seed: one e-mail user and one product.</summary>
    public abstract class ApiServerTest : IAsyncLifetime
    {
        const string Seed = """
        {
          "Users": [ { "UserID": 1, "UserGUID": "11111111-1111-1111-1111-111111111111", "Email": "tess@example.com", "Password": "H1" } ],
          "Products": [ { "ProductID": 1, "Name": "Cream" } ]
        }
        """;

        WebApplication app;
        string seedFile;
        protected Store Store;
        protected ISettingsService Settings;

        public Task InitializeAsync()
        {
            seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, Seed);
            app = Program.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", seedFile, "--Logging:LogLevel:Default=Warning" });
            Store = app.Services.GetRequiredService<Store>();
            Settings = MemorySettings.Create(app.Urls.First());
            return Task.CompletedTask;
        }

        public async Task DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
            File.Delete(seedFile);
        }
    }
}
