using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Cyleno.Backup.PublicStoragePlugin.Galvorio;
using Cyleno.Backup.PublicStoragePlugin.Interaction;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galvorio.Tests
{
    /// <summary>
    /// Starts the stand-in array (stubs/GalvorioArray) on a free port with its seed, as the README
    /// does, and stops it after the tests. Each test class resets it to the seed first.
    /// </summary>
    public sealed class ArrayFixture : IDisposable
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

        private readonly Process _array;

        public int Port { get; }

        public ArrayFixture()
        {
            // The script runs to completion before the array starts, and every request to the
            // array goes over https.
            Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "stubs/GalvorioArray/make-cert.sh")) { UseShellExecute = false }).WaitForExit();
            // Port 0 lets the OS choose a free port. The listener is stopped at once so the array
            // can bind that port, and another process could still take it in between.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The array build follows the test build: Release only when the base directory
            // contains "/Release/", Debug for any other path.
            string config = AppDomain.CurrentDomain.BaseDirectory.Contains("/Release/") ? "Release" : "Debug";
            string dll = Path.Combine(Root, "stubs/GalvorioArray/bin", config, "net10.0/GalvorioArray.dll");
            _array = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --port " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Polls until the array answers. 100 failed tries with 300 ms sleeps give it about 30
            // s, and the 101st WebException escapes and fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    State();
                    break;
                }
                catch (WebException) when (i < 100)
                {
                    System.Threading.Thread.Sleep(300);
                }
            }
        }

        /// <summary>The plug-in as the server gets it: through the class marked [PluginActivator].</summary>
        public static IStoragePlugin Plugin()
        {
            return new CGalvorioPluginActivator().CreateInstance();
        }

        public IStorageClient Connect(string user = "admin", string password = "Admin@1234", IStoragePluginLogger logger = null)
        {
            return Plugin().Connect("localhost", Port, new Credentials(user, password), logger ?? new MessageLog());
        }

        /// <summary>What the array holds now: sessions, objects by type, host LUN ids.</summary>
        public JObject State()
        {
            return (JObject)Call("GET", "/stub/state")["data"];
        }

        public void Reset(string seed = null)
        {
            // With no seed the array resets to its own seed. A named seed is a file under
            // tests/Galvorio.Tests/data, passed as an escaped full path.
            Call("POST", "/stub/reset" + (seed == null ? "" : "?seed=" + Uri.EscapeDataString(Path.Combine(Root, "tests/Galvorio.Tests/data", seed))));
        }

        private JObject Call(string method, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create("https://localhost:" + Port + path);
            request.Method = method;
            // Gives the POST an empty body.
            request.ContentLength = 0;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }

        public void Dispose()
        {
            _array.Kill();
            _array.WaitForExit();
        }

        private static string FindRoot(string dir)
        {
            // TrimEnd is needed because GetDirectoryName of a path ending in '/' returns the same
            // directory, so the walk up would never move.
            return File.Exists(Path.Combine(dir, "Galvorio.sln")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));
        }
    }

    /// <summary>
    /// All test classes share one array through this collection. With parallelization off for the
    /// assembly, no test resets the array under another.
    /// </summary>
    [CollectionDefinition("array")]
    public sealed class ArrayCollection : ICollectionFixture<ArrayFixture>
    {
    }

    /// <summary>Each test starts from the seeded array.</summary>
    [Collection("array")]
    public abstract class ArrayTest
    {
        protected readonly ArrayFixture Array;

        protected ArrayTest(ArrayFixture array)
        {
            Array = array;
            // xUnit builds a new instance for every test, so each test starts from the seed.
            Array.Reset();
        }

        protected JArray Objects(string type)
        {
            // A type the array holds none of gives an empty array, not null.
            return (JArray)Array.State()["objects"][type] ?? new JArray();
        }
    }
}
