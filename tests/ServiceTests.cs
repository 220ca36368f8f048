/*
 * Runs the service in-process and checks its replies over real HTTP. A static initializer picks a
 * free loopback port, starts Main on a thread with that prefix and polls until a request gets
 * through, so all tests share one running service and one HttpClient. The card tests write
 * card.txt in the working directory to set what readCard reports.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace BookingPlatformService.Tests
{
    /// <summary>
    /// 像Main一样启动服务，发送真实的HTTP请求
    /// </summary>
    public class ServiceTests
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly string Prefix = StartService();

        private static string StartService()
        {
            // Binding port 0 lets the OS pick a free port; stopping the probe releases it for
            // HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            // IsBackground lets the test process exit even though Main's loop never returns.
            new Thread(() => Program.Main(new[] { prefix })) { IsBackground = true }.Start();
            while (true)
            {
                try
                {
                    // Until the listener has started, the request fails and .Result wraps the
                    // error in an AggregateException, so the loop sleeps 100 ms and retries; any
                    // response, whatever its status, ends the wait.
                    Client.GetAsync(prefix).Result.Dispose();
                    return prefix;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public async Task GetOfOtherTypeAnswersEmpty()
        {
            var response = await Client.GetAsync(Prefix + "?type=other");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task PostAnswersReceived()
        {
            var response = await Client.PostAsync(Prefix, new StringContent("a=1"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("接收数据完成", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task GetOfReadCardAnswersCardOnReader()
        {
            File.WriteAllText("card.txt", "12345678\n");
            Assert.Equal("{\"cardno\":\"12345678\",\"status\":1}", await Client.GetStringAsync(Prefix + "?type=readCard"));
            File.Delete("card.txt");
            Assert.Equal("{\"cardno\":null,\"status\":0}", await Client.GetStringAsync(Prefix + "?type=readCard"));
        }

        [Fact]
        public async Task PostOfReadCardAnswersCardOnReader()
        {
            File.WriteAllText("card.txt", "12345678\n");
            var response = await Client.PostAsync(Prefix, new StringContent("type=readCard"));
            // The file is deleted before the asserts, so a failed check doesn't leave it behind
            // for other tests.
            File.Delete("card.txt");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("{\"cardno\":\"12345678\",\"status\":1}", await response.Content.ReadAsStringAsync());
        }
    }
}
