using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

namespace Diplom.Tests
{
    /// <summary>
    /// Starts the stand-in orders API of stubs/OrdersApi at the address of App.config's ApiUrl,
    /// and stops it when the test run ends.
    /// </summary>
    public class StubServer
    {
        public StubServer()
        {
            var api = ConfigurationManager.AppSettings["ApiUrl"];
            var dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/OrdersApi/bin/Debug/net10.0/OrdersApi.dll");
            var server = Process.Start(new ProcessStartInfo("dotnet",
                $"\"{dll}\" --urls {new Uri(api).GetLeftPart(UriPartial.Authority)} --Logging:LogLevel:Default=Warning")
            { UseShellExecute = false });
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => server.Kill();
            using (var httpClient = new HttpClient())
            {
                for (var i = 0; i < 100; i++)
                {
                    try { httpClient.GetAsync(api + "Orders").Result.EnsureSuccessStatusCode(); return; }
                    catch (AggregateException) { Thread.Sleep(200); }
                    catch (HttpRequestException) { Thread.Sleep(200); }
                }
            }
            throw new TimeoutException("The stand-in orders API did not start.");
        }
    }
}
