// Stands in for the phone's platform under Xamarin.Forms (what Forms.Init and the Android head
// provide): the main thread and its loop, Device.PlatformServices, Device.Info, the system resources
// and the store that keeps Application.Properties in a file of the data folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The main (UI) thread: runs posted work in order and counts what is still to come (queued work,
    /// async void methods in flight, HTTP requests in flight), so WaitIdle tells when the app is idle.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly Thread thread;
        int operations, requests;
        bool running;

        /// <summary>Exceptions the app let escape on the main thread (on a phone they would end it).</summary>
        public readonly List<Exception> Errors = new List<Exception>();

        public MainLoop()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
            DiagnosticListener.AllListeners.Subscribe(this);
        }

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate) { queue.Enqueue((d, state)); Monitor.PulseAll(gate); }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void OperationStarted() { lock (gate) operations++; }

        public override void OperationCompleted() { lock (gate) { operations--; Monitor.PulseAll(gate); } }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback callback, object state) item;
                lock (gate)
                {
                    while (queue.Count == 0) Monitor.Wait(gate);
                    item = queue.Dequeue();
                    running = true;
                }
                try { item.callback(item.state); }
                catch (Exception ex)
                {
                    lock (gate) Errors.Add(ex);
                    Host.Tell("app error: " + ex);
                }
                finally { lock (gate) { running = false; Monitor.PulseAll(gate); } }
            }
        }

        /// <summary>Runs f on the main thread and returns its result (exceptions come back to the caller).</summary>
        public T Invoke<T>(Func<T> f)
        {
            if (IsMainThread) return f();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ => { try { done.SetResult(f()); } catch (Exception ex) { done.SetException(ex); } }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action a) => Invoke(() => { a(); return true; });

        bool Busy => queue.Count > 0 || running || operations > 0 || requests > 0;

        /// <summary>
        /// Waits until nothing is queued or in flight and stays so for a short moment; false on timeout.
        /// Timers do not count: a repeating timer would keep the app busy for ever.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitIdle is called from outside the main thread");
            var end = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (true)
                {
                    while (Busy)
                    {
                        var left = end - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left)) return false;
                    }
                    Monitor.Wait(gate, 30);
                    if (!Busy) return true;
                }
            }
        }

        // HTTP requests in flight (System.Net.Http's diagnostics) keep the app busy, also when nothing awaits them on this loop.
        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") lock (gate) requests++;
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") lock (gate) { requests--; Monitor.PulseAll(gate); }
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }

        /// <summary>Runs f on the main thread after interval, and again while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> f)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(__ => { if (!f()) timer.Dispose(); }, null), null, interval, interval);
        }
    }

    /// <summary>Device.PlatformServices of an Android phone, on this machine.</summary>
    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop) { this.loop = loop; }

        public bool IsInvokeRequired => !loop.IsMainThread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        // Android's sizes in dp
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
            NamedSize.Body => 16, NamedSize.Header => 96, NamedSize.Title => 24, NamedSize.Subtitle => 16,
            NamedSize.Caption => 12, _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var reply = await client.GetAsync(uri, cancellationToken);
            return reply.IsSuccessStatusCode ? await reply.Content.ReadAsStreamAsync() : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(Path.Combine(Host.DataDir, "store"));

        public void OpenUriAction(Uri uri) => Host.Tell("open " + uri);

        public void QuitApplication() => Host.Tell("the app quits");

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    /// <summary>Nothing is drawn, so animations end at once.</summary>
    class InstantTicker : Ticker
    {
        public override bool SystemEnabled => false;
        protected override void EnableTimer() { }
        protected override void DisableTimer() { }
    }

    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The system's own resources (none beyond Forms' defaults).</summary>
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's private files, for Forms' image cache.</summary>
    class FolderStore : IIsolatedStorageFile
    {
        readonly string root;
        public FolderStore(string root) { this.root = root; Directory.CreateDirectory(root); }
        string P(string path) => Path.Combine(root, path);
        public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new FileStream(P(path), mode, access));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(P(path), mode, access, share));
    }

    /// <summary>
    /// Keeps Application.Properties in data/Properties.json (each value with its type), so settings
    /// survive a restart as on the phone.
    /// </summary>
    public class PropertiesStore : IDeserializer
    {
        class Entry { public string Key { get; set; } public string Type { get; set; } public string Value { get; set; } }

        public static string FilePath(string dataDir) => Path.Combine(dataDir, "Properties.json");

        string file => FilePath(Host.DataDir);

        public static IDictionary<string, object> Read(string file)
        {
            var result = new Dictionary<string, object>();
            if (!File.Exists(file)) return result;
            foreach (var e in JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(file)))
                result[e.Key] = e.Type == null ? null : JsonSerializer.Deserialize(e.Value, Type.GetType(e.Type, true));
            return result;
        }

        public static void Write(string file, IDictionary<string, object> properties)
        {
            var entries = properties.Select(p => new Entry
            {
                Key = p.Key,
                Type = p.Value?.GetType().AssemblyQualifiedName,
                Value = p.Value == null ? null : JsonSerializer.Serialize(p.Value, p.Value.GetType()),
            }).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(entries));
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(Read(file));

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (this) Write(file, properties);
            return Task.CompletedTask;
        }
    }
}
