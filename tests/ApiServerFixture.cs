using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using RaldaVel;
using RalletraControl.DataBase;
using RenraVex.Tables;
using Xunit;

// The services share one signed-in state and one app database, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorvoZa.Tests
{
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }

    /// <summary>
    /// Starts the stand-in server (stubs/ApiServer) on a free 127.0.0.1 port, points the program at it
    /// (NORVOZA_SERVER, read once by ServiceReqInfo) and creates the app database as App does.
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        private readonly Process server;
        private readonly List<string> log = new List<string>();
        private int mobiles;

        public string Url { get; }
        public HttpClient Http { get; } = new HttpClient();

        public ApiServerFixture()
        {
            var dll = typeof(ApiServerFixture).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ApiServer").Value;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(dll) };
            foreach (var arg in new[] { dll, "--urls", "http://127.0.0.1:0", "--TestEndpoints", "true" })
                start.ArgumentList.Add(arg);
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            server.BeginOutputReadLine();
            Url = WaitForLog(@"Now listening on: (http://127\.0\.0\.1:\d+)", 0);
            Environment.SetEnvironmentVariable("NORVOZA_SERVER", Url);
            AppDBContext.Instance.CreateDataBase(Path.Combine(Path.GetTempPath(), "norvoza-tests", Guid.NewGuid().ToString("N"), "NorvoZaApp"));
            AppDBContext.Instance.InitTableMapping(new IAppTableMapping[] { new AppConfigTable(), new UserInfoTable() }).Wait();
        }

        private int Count(string pattern)
        {
            lock (log) return log.Count(l => Regex.IsMatch(l, pattern));
        }

        /// <summary>The first group of the newest log line matching the pattern, once more than `seen` lines match.</summary>
        private string WaitForLog(string pattern, int seen)
        {
            for (var i = 0; i < 400; i++)
            {
                lock (log)
                {
                    var lines = log.Where(l => Regex.IsMatch(l, pattern)).ToList();
                    if (lines.Count > seen) return Regex.Match(lines.Last(), pattern).Groups[1].Value;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException($"no log line like {pattern}");
        }

        public string NewMobile() => $"139{Interlocked.Increment(ref mobiles):d8}";

        /// <summary>Asks for an SMS code through UserService and reads it from the server's log.</summary>
        public async Task<string> SendCode(string mobile, int type)
        {
            var pattern = $@"SMS code (\d+) for {mobile} \(flag {type}\)";
            var seen = Count(pattern);
            var (_, message) = await UserService.ServiceInstance.SendValidateCode(mobile, type);
            Assert.Contains("发送成功", message);
            return WaitForLog(pattern, seen);
        }

        /// <summary>Registers a new user, who is then signed in; returns the user id and mobile.</summary>
        public async Task<(int Uid, string Mobile)> NewUser(string password = "secret1")
        {
            var mobile = NewMobile();
            var (ok, message) = await UserService.ServiceInstance.UserRegister(mobile, await SendCode(mobile, 2), password);
            Assert.True(ok, message);
            return ((await AppDBContext.Instance.GetEntityByWhere<AppConfigTable>(p => p.IsActivate)).UserId, mobile);
        }

        public async Task LogIn(string name, string password) =>
            Assert.True((await UserService.ServiceInstance.UserLogin(new RenraVex.UserLoginPara { UserName = name, Password = password }, false)).Item1);

        /// <summary>The test-only call of the server (started with --TestEndpoints true).</summary>
        public async Task TestCall(string path) => (await Http.PostAsync(Url + path, null)).EnsureSuccessStatusCode();

        public void Dispose()
        {
            server.Kill(true);
            server.WaitForExit();
            AppDBContext.Instance.DropDataBase().Wait();
        }
    }
}
