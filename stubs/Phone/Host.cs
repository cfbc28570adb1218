// Stands in for the phone itself (the Android head's MainActivity): sets up Xamarin.Forms' platform
// services, starts an Application and answers what the app asks the person holding the phone
// (dialogs, camera, sign-in): at the terminal, or from a test's scripted answers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public static class Host
    {
        /// <summary>The main thread (one per process, like the phone's).</summary>
        public static MainLoop Loop { get; private set; }

        /// <summary>The data folder: Application.Properties and the app's files live here.</summary>
        public static string DataDir { get; private set; }

        public static Application App { get; private set; }

        /// <summary>
        /// Answers a question the app puts to the person (the text lists the choices, numbered).
        /// The console host reads a line; tests set their own or queue Answers. Empty = cancelled.
        /// </summary>
        public static Func<string, string> Ask = question => "";

        /// <summary>Scripted answers, used before Ask is called.</summary>
        public static readonly ConcurrentQueue<string> Answers = new ConcurrentQueue<string>();

        /// <summary>Everything shown outside the page: dialogs, toasts, opened links, answers ("> ...").</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Where Log lines are shown as they come (the console host prints them).</summary>
        public static Action<string> Show = text => { };

        /// <summary>The QR camera: the scanner stand-in sets this to receive what `scan TEXT` shows it.</summary>
        public static Action<string> ScanHook;

        /// <summary>A tapped push notification: the app's handling of it, given the FSMNotificationID from its extras.</summary>
        public static Action<int> PushHook;

        static readonly object subscriber = new object();

        /// <summary>Shows a message that needs no answer.</summary>
        public static void Tell(string text)
        {
            lock (Log) Log.Add(text);
            Show(text);
        }

        /// <summary>
        /// Asks the person; with choices, the answer may be a choice's number or text and the choice is
        /// returned. Returns null when cancelled (empty answer).
        /// </summary>
        public static string Question(string text, params string[] choices)
        {
            choices = choices.Where(c => !string.IsNullOrEmpty(c)).ToArray();
            if (choices.Length > 0)
                text += "\n" + string.Join("\n", choices.Select((c, i) => $"   {i + 1}) {c}"));
            Tell(text);
            var answer = Answers.TryDequeue(out var queued) ? queued : Ask(text);
            lock (Log) Log.Add("> " + answer);
            if (string.IsNullOrEmpty(answer)) return null;
            if (choices.Length == 0) return answer;
            if (int.TryParse(answer, out int n) && n >= 1 && n <= choices.Length) return choices[n - 1];
            return choices.FirstOrDefault(c => string.Equals(c, answer.Trim(), StringComparison.OrdinalIgnoreCase)) ?? answer;
        }

        /// <summary>
        /// Starts an app the way the phone does: platform services first, then the app (made on the
        /// main thread by create), then start. Returns the screen that shows and drives it.
        /// </summary>
        public static Screen Start(Func<Application> create, string dataDir)
        {
            Init(dataDir);
            Loop.Invoke(() =>
            {
                Application.Current = null;
                App = create();
                // as on the phone, a new main page comes without the modal pages of the one before
                App.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName != nameof(Application.MainPage)) return;
                    while (App.MainPage.Navigation.ModalStack.Count > 0) App.MainPage.Navigation.PopModalAsync(false);
                };
                App.SendStart();
            });
            var screen = new Screen(Loop);
            screen.WaitIdle();
            return screen;
        }

        /// <summary>Writes one setting into the stored Application.Properties (before the app starts).</summary>
        public static void SetProperty(string dataDir, string key, object value)
        {
            var file = PropertiesStore.FilePath(dataDir);
            var properties = PropertiesStore.Read(file);
            properties[key] = value;
            PropertiesStore.Write(file, properties);
        }

        /// <summary>Ends the app as the phone does when it is closed: sleep, which saves the properties.</summary>
        public static void Stop()
        {
            if (App == null) return;
            Loop.Invoke(() => App.SendSleep());
            Loop.WaitIdle(TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Sets the data folder and, the first time, the phone's platform (once per process, like the
        /// phone's). Tests that need no app started use it alone.
        /// </summary>
        public static void Init(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(DataDir);
            if (Loop != null) return;
            // every assembly of the app is loaded, as on the phone, so [assembly: Dependency] is found
            var seen = new HashSet<string>();
            void Load(Assembly a)
            {
                foreach (var name in a.GetReferencedAssemblies())
                    if (seen.Add(name.FullName))
                        try { Load(Assembly.Load(name)); } catch { }
            }
            Load(Assembly.GetEntryAssembly() ?? typeof(Host).Assembly);

            Loop = new MainLoop();
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();

            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
            {
                if (a.Accept == null) { Tell($"[{a.Title}] {a.Message} ({a.Cancel})"); a.SetResult(false); }
                else a.SetResult(Question($"[{a.Title}] {a.Message}", a.Accept, a.Cancel) == a.Accept);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                a.SetResult(Question($"[{a.Title}]", a.Buttons.Concat(new[] { a.Destruction, a.Cancel }).ToArray()) ?? a.Cancel));
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
                a.SetResult(Question($"[{a.Title}] {a.Message} ({a.InitialValue})")));

            Devices.Join();
            Program.Join();   // the app's own platform services
        }
    }
}
