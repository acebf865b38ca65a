/*
 * Runs the orders API as a separate dotnet process and collects its console output for the tests.
 * Start launches the process and blocks until GET Orders succeeds. Stop kills the process and
 * waits for it to exit, so Start can be called again. The process is also killed when the test
 * domain unloads.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace Diplom.Tests
{
    /// <summary>
    /// Starts the stand-in orders API of stubs/OrdersApi at the address of App.config's ApiUrl,
    /// keeps the requests that it logs in Log, and stops it when the test run ends.
    /// </summary>
    public class StubServer
    {
        /// <summary>
        /// Appended from the output-reading thread under a lock; readers must lock it too.
        /// </summary>
        public readonly StringBuilder Log = new StringBuilder();
        private Process _server;

        public StubServer()
        {
            Start();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => _server.Kill();
        }

        public void Stop()
        {
            _server.Kill();
            _server.WaitForExit();
        }

        public void Start()
        {
            var api = ConfigurationManager.AppSettings["ApiUrl"];
            // This is five directories above the test output folder, where the API project's build
            // lands.
            var dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/OrdersApi/bin/Debug/net10.0/OrdersApi.dll");
            _server = new Process
            {
                StartInfo = new ProcessStartInfo("dotnet",
                    $"\"{dll}\" --urls {new Uri(api).GetLeftPart(UriPartial.Authority)} --Logging:LogLevel:Default=Warning" +
                    " --Logging:LogLevel:Microsoft.AspNetCore.Hosting.Diagnostics=Information")
                { UseShellExecute = false, RedirectStandardOutput = true }
            };
            // Null data at the end of the stream is appended as an empty line.
            _server.OutputDataReceived += (sender, e) => { lock (Log) Log.AppendLine(e.Data); };
            _server.Start();
            // Reading starts after Start, since output can only be read asynchronously from a
            // started process.
            _server.BeginOutputReadLine();
            using (var httpClient = new HttpClient())
            {
                // The server is polled up to 100 times, 200 ms apart, about 20 seconds.
                for (var i = 0; i < 100; i++)
                {
                    // Connection failures surface wrapped by Result as AggregateException. A
                    // non-success status throws HttpRequestException. Both lead to another try.
                    try { httpClient.GetAsync(api + "Orders").Result.EnsureSuccessStatusCode(); return; }
                    catch (AggregateException) { Thread.Sleep(200); }
                    catch (HttpRequestException) { Thread.Sleep(200); }
                }
            }
            throw new TimeoutException("The stand-in orders API did not start.");
        }
    }
}
