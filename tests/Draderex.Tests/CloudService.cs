/*
 * Runs the cloud service as a separate dotnet process on a free loopback port with its own fresh
 * data folder, so tests can talk to it and inspect what it stored. The constructor picks the port
 * and calls Start, which launches the process and waits until it answers. Soap and Account then
 * post SOAP requests to it. UserType stops the process, edits cloud.json, and starts it again on
 * the same Url and folder, and Mails reads the outbox files there. Dispose stops the process and
 * deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// The replacement cloud service (stubs/CloudService) on a free loopback port with its own
    /// data folder, for one test class.
    /// </summary>
    public sealed class CloudFixture : IDisposable
    {
        public const string ServicePath = "/AppBLLPlus/ws/AxGenericWebService/AxGenericWebService.svc";
        public string Data { get; } = Path.Combine(Path.GetTempPath(), "draderex-cloud-" + Guid.NewGuid().ToString("N"));
        public string Url { get; }
        Process process;
        readonly HttpClient http = new HttpClient();

        public CloudFixture()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // service can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Start();
        }

        void Start()
        {
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));   // tests/Draderex.Tests/bin/CONFIG/net10.0
            // Five levels up from net10.0 is the repository root, and the service is taken from
            // the same configuration folder (such as Debug) as the tests.
            string dll = Path.Combine(bin.Parent.Parent.Parent.Parent.Parent.FullName, "stubs", "CloudService", "bin", bin.Parent.Name, "net10.0", "CloudService.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {Url} --data \"{Data}\"") { RedirectStandardOutput = true });
            // Reading the redirected output keeps the child from blocking on a full pipe.
            process.BeginOutputReadLine();
            // The wait lasts about 10 s at most. Any HTTP reply ends it, whatever its status,
            // because only a failed connection throws; after 100 failures Start returns anyway.
            for (int i = 0; i < 100; i++)
            {
                try { http.GetAsync(Url).Wait(); return; }
                catch (AggregateException) { Thread.Sleep(100); }
            }
        }

        /// <summary>Calls an operation of the service with the given parameter elements; its reply text.</summary>
        public string Soap(string operation, string parameters)
        {
            // The parameter elements are inserted as raw XML, so callers must pass text that is
            // already escaped.
            var body = $"<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><{operation} xmlns=\"http://tempuri.org/\"><wsPassword>DraderexWsPassword</wsPassword>{parameters}</{operation}></s:Body></s:Envelope>";
            var request = new HttpRequestMessage(HttpMethod.Post, Url + ServicePath) { Content = new StringContent(body, Encoding.UTF8, "text/xml") };
            request.Headers.Add("SOAPAction", $"\"http://tempuri.org/IAxGenericWebService/{operation}\"");
            return http.Send(request).Content.ReadAsStringAsync().Result;
        }

        /// <summary>A validated account.</summary>
        public void Account(string mail, string password) =>
            Soap("XmlCreateAccount_v2", $"<userName>{mail}</userName><password>{password}</password><inviaEmailValidazione>false</inviaEmailValidazione>");

        /// <summary>Gives the account a user type as the operator does: in cloud.json, the service stopped.</summary>
        public void UserType(string mail, string type)
        {
            process.Kill(true);
            process.WaitForExit();
            var store = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Data, "cloud.json")));
            // Single throws unless exactly one account has this user name.
            store["Accounts"].AsArray().Single(a => (string)a["UserName"] == mail)["UserType"] = type;
            File.WriteAllText(Path.Combine(Data, "cloud.json"), store.ToJsonString());
            Start();
        }

        /// <summary>The texts of the mails sent to the address, oldest first.</summary>
        public string[] Mails(string mail) =>
            Directory.GetFiles(Path.Combine(Data, "outbox"), "*" + mail + ".txt").OrderBy(f => f).Select(File.ReadAllText).ToArray();

        public void Dispose()
        {
            process.Kill(true);
            process.WaitForExit();
            Directory.Delete(Data, true);
        }
    }
}
