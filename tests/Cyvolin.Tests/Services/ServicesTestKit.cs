using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cyvolin.Services;
using CyvolinApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace Cyvolin.Tests.Services
{
    /// <summary>These tests share Application.Current, App.SettingsService and the container, so they run alone.</summary>
    [CollectionDefinition("AppServices", DisableParallelization = true)]
    public class AppServicesCollection
    {
    }

    /// <summary>
    /// A test on the Phone host's platform (stubs/Phone), the one the jobs run on: its own data folder
    /// and a plain Application; the process-wide state others left (app, settings, phone's answers and log)
    /// is cleared first, and what it leaves is cleared at the end.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string DataDir = Directory.CreateTempSubdirectory("phone-").FullName;

        protected PhoneTest()
        {
            Host.Init(DataDir);
            Clear();
            Application.Current = new Application();
        }

        static void Clear()
        {
            Application.Current = null;
            App.SettingsService = null;
            Host.Answers.Clear();
            lock (Host.Log) Host.Log.Clear();
        }

        /// <summary>Does a on the phone's main thread, as a tap does, and waits for what it started.</summary>
        protected static void OnMain(Action a) => OnMain(() => { a(); return true; });

        protected static T OnMain<T>(Func<T> f)
        {
            var result = Host.Loop.Invoke(f);
            Assert.True(Host.Loop.WaitIdle(TimeSpan.FromSeconds(10)), "the app is still busy");
            return result;
        }

        public virtual void Dispose()
        {
            Host.Loop.WaitIdle(TimeSpan.FromSeconds(10));
            Clear();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    /// <summary>stubs/CyvolinApi on 127.0.0.1 with a small seed: one e-mail user and one product; the app's settings point at it.</summary>
    public abstract class ApiServerTest : PhoneTest, IAsyncLifetime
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
        protected ISettingsService Settings = new SettingsService();

        public Task InitializeAsync()
        {
            seedFile = Path.GetTempFileName();
            File.WriteAllText(seedFile, Seed);
            app = CyvolinApi.Program.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", seedFile, "--Logging:LogLevel:Default=Warning" });
            Store = app.Services.GetRequiredService<Store>();
            Settings.ApiConnectionString = app.Urls.First();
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
