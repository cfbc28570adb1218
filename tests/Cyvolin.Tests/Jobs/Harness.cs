using System;
using System.IO;
using System.Linq;
using System.Reflection.Emit;
using CyvolinApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Phone;
using Xunit;

// The app, the phone host and the platform are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyvolin.Tests.Jobs
{
    /// <summary>
    /// A job as a person does it: a fresh CyvolinApi on 127.0.0.1 with the shipped seed, and the app
    /// started in the Phone host (stubs/Phone) with its own data folder, pointed at that server.
    /// </summary>
    public sealed class Harness : IDisposable
    {
        public const string Email = "tester@example.com", Password = "Test1234";

        public readonly WebApplication Api;
        public readonly string DataDir = Directory.CreateTempSubdirectory("phone-").FullName;
        public Screen Screen { get; private set; }

        public Harness()
        {
            Api = CyvolinApi.Program.Start(new[] { "--urls", "http://127.0.0.1:0", "--seed", SeedFile, "--Logging:LogLevel:Default=Warning" });
            Host.Answers.Clear();
            lock (Host.Log) Host.Log.Clear();
            Host.SetProperty(DataDir, Phone.Program.ApiSetting, Api.Urls.First() + "/");
            Screen = Start();
        }

        /// <summary>Starts the app as a new process on the phone would: the container of the view models starts anew.</summary>
        Screen Start()
        {
            NewViewModelContainer();
            return Screen = Host.Start(Phone.Program.CreateApp, DataDir);
        }

        /// <summary>
        /// Runs ViewModelLocator's static constructor again, so its singletons go as with a new process
        /// (reflection's TypeInitializer.Invoke only makes sure that it ran once).
        /// </summary>
        static readonly Action NewViewModelContainer = CallStaticConstructor(typeof(Cyvolin.ViewModels.ViewModelLocator));

        static Action CallStaticConstructor(Type type)
        {
            var method = new DynamicMethod("NewViewModelContainer", null, System.Type.EmptyTypes, type, true);
            var il = method.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            return (Action)method.CreateDelegate(typeof(Action));
        }

        public Store Store => Api.Services.GetRequiredService<Store>();

        /// <summary>Closes the app and starts it again on the same data folder.</summary>
        public Screen Restart()
        {
            Host.Stop();
            return Start();
        }

        /// <summary>The phone loses its connection: the server can no longer be reached.</summary>
        public void Offline() => Api.StopAsync().GetAwaiter().GetResult();

        /// <summary>
        /// Does, through the current page's view model, what a person does faster than the app answers
        /// (two quick taps, say): all in one turn of the main thread; then waits until the app is idle.
        /// </summary>
        public Screen AtOnce<TViewModel>(Action<TViewModel> act)
        {
            var viewModel = (TViewModel)Screen.CurrentPage.BindingContext;
            Host.Loop.Invoke(() => act(viewModel));
            return Screen.WaitIdle();
        }

        /// <summary>What the phone showed outside the page (alerts, toasts, opened links), newest last.</summary>
        public string Shown { get { lock (Host.Log) return string.Join("\n", Host.Log); } }

        /// <summary>Signs in on the login page.</summary>
        public Harness SignIn(string email = Email, string password = Password)
        {
            Type("Username", email);
            Type("Password", password);
            Tap("Sign In");
            return this;
        }

        /// <summary>Opens an entry of the shell's flyout.</summary>
        public Screen Menu(string entry)
        {
            Screen.Menu();
            return Tap(entry);
        }

        /// <summary>Taps the item whose line holds text; fails when the screen has none.</summary>
        public Screen Tap(string text)
        {
            int n = Screen.Find(text);
            if (n == 0) Assert.Fail($"no \"{text}\" on the screen:\n{Screen.Render()}");
            return Screen.Tap(n);
        }

        /// <summary>Types into the entry whose line holds label (its placeholder or title).</summary>
        public Screen Type(string label, string text, bool enter = false)
        {
            int n = Screen.Find(label);
            if (n == 0) Assert.Fail($"no \"{label}\" on the screen:\n{Screen.Render()}");
            return Screen.Type(n, text, enter);
        }

        static string SeedFile
        {
            get
            {
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                {
                    var file = Path.Combine(dir.FullName, "stubs", "CyvolinApi", "seed.json");
                    if (File.Exists(file)) return file;
                }
                throw new FileNotFoundException("stubs/CyvolinApi/seed.json");
            }
        }

        public void Dispose()
        {
            Host.Stop();
            Api.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
