using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Office.Core;
using AlroNex.Server;
using Xunit;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlroNex.Tests
{
    class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
    }

    class RibbonUI : IRibbonUI
    {
        public void InvalidateControl(string ControlID) { }
        public void Invalidate() { }
    }

    /// <summary>
    /// What the add-in runs on in the tests, started once: the server replacement on a free
    /// loopback port with the data file data/classroom.json (ALRONEX_SERVER points the add-in at
    /// it before ApiConstant is first read), the application data folder in a temporary folder,
    /// and the add-in loaded as the host loads it, on an Office stand-in application.
    /// </summary>
    static class TestHost
    {
        public static readonly ClassroomServer Server;
        public static readonly PowerPoint.Application Application = new PowerPoint.Application();
        public static readonly ThisAddIn AddIn;
        public static readonly Ribbon Ribbon;
        public static readonly string Home = Path.Combine(Path.GetTempPath(), "alronex-tests-" + Guid.NewGuid().ToString("N"));

        static TestHost()
        {
            TcpListener port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
            port.Stop();
            Server = new ClassroomServer(root, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "classroom.json"));
            Server.Start();
            Environment.SetEnvironmentVariable("ALRONEX_SERVER", root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Application.ActivePresentation = new PowerPoint.Presentation("/decks/lesson.pptx", 3);
            // Callbacks come back on the thread pool: nothing pumps a window message loop here.
            SynchronizationContext.SetSynchronizationContext(null);
            AddIn = new ThisAddIn(Application);
            Ribbon = (Ribbon)AddIn.Load();
            Ribbon.Ribbon_Load(new RibbonUI());
        }

        /// <summary>A new deck with no questions becomes the active presentation.</summary>
        public static PowerPoint.Presentation OpenDeck(string fullName = "/decks/lesson.pptx", int slides = 3)
        {
            Application.ActivePresentation = new PowerPoint.Presentation(fullName, slides);
            return Application.ActivePresentation;
        }

        /// <summary>Starts an adapter call and waits for its callback's arguments.</summary>
        public static T Wait<T>(Action<Action<T>> call)
        {
            T answer = default(T);
            SynchronizationContext.SetSynchronizationContext(null);
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                call(a => { answer = a; done.Set(); });
                Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no callback");
            }
            return answer;
        }
    }
}
