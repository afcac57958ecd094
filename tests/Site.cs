/*
 * Test fixture that prepares the environment the program expects and runs the renren.py site
 * server on a free loopback port, making it the default proxy for every web request in the
 * process. The constructor first runs the shell-folders script so the Desktop registry entry
 * exists, then starts the server and waits until it accepts connections. Static reflection helpers
 * let tests read private Form1 fields, call its private methods and handlers, wait with message
 * pumping, and obtain a logged-in form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrineTra;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the Renren site's stand-in on a free port as the proxy of every request, with the
    /// shell's Desktop entry in place, as stubs/run does for the program.
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// The test assembly's folder, where ini.txt, cache.txt, renren.py and the shell-folders
        /// script are found.
        /// </summary>
        public static readonly String Here = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Process server;

        public Site()
        {
            // The script is waited for so the Desktop entry exists before any Form1 is built.
            Process.Start(new ProcessStartInfo("bash", "shell-folders") { UseShellExecute = false, WorkingDirectory = Here }).WaitForExit();
            // Binding to port 0 lets the system choose a free port, which is released at once so
            // the server can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = Process.Start(new ProcessStartInfo("python3", "renren.py " + port) { UseShellExecute = false, WorkingDirectory = Here });
            // Retries the connection every 100 ms and fails the fixture after 100 attempts, about
            // ten seconds.
            for (int i = 0; ; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Assert.True(i < 100, "the site's stand-in did not start");
                    Thread.Sleep(100);
                }
            }
            // This is process-wide, so any test that swaps it must put it back.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose()
        {
            server.Kill();
        }

        public static object Get(Form1 form, String field)
        {
            // A wrong field name makes GetField return null, and GetValue then throws
            // NullReferenceException.
            return typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        public static object Call(Form1 form, String method, params object[] args)
        {
            return typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
        }

        public static void Click(Form1 form, String handler, String sender = null)
        {
            // Handlers take (sender, EventArgs); the sender is the named field's value, or null
            // when no name is given.
            Call(form, handler, sender == null ? null : Get(form, sender), EventArgs.Empty);
        }

        public static void Until(Func<bool> done)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!done())
            {
                // Fails the test after 60 seconds. DoEvents runs the form's pending messages,
                // because the test is holding the UI thread.
                Assert.True(waited.Elapsed < TimeSpan.FromSeconds(60), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A new window logged in as the first account of the stand-in.
        /// </summary>
        public static Form1 LoggedIn()
        {
            Form1 form = new Form1();
            ((TextBox)Get(form, "tbEmail")).Text = "zhang@example.com";
            ((TextBox)Get(form, "tbPassword")).Text = "zhang123";
            // Logs in as the first account the site server knows, which other tests expect to have
            // the ID "200001".
            Click(form, "btnLogin_Click");
            return form;
        }
    }

    /// <summary>
    /// Binds the "site" collection name to a single Site instance shared by every test in the
    /// collection.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
