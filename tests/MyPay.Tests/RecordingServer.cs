using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MyPay.Core.API;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyPay.Tests
{
    /// <summary>
    /// A listener on this machine that records the path and query of each request and answers
    /// with the next of its bodies (the last one over again), or drops the connection midway for
    /// a null body, so a test can see what the API layer sends. It points ApiRequest at itself and
    /// gives the test thread a synchronisation context, as the UI thread has one.
    /// </summary>
    public sealed class RecordingServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private int _count;
        public readonly BlockingCollection<string> Requests = new BlockingCollection<string>();

        public RecordingServer(params string[] replies)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var reply = replies[Math.Min(_count++, replies.Length - 1)];
                    Requests.Add(context.Request.RawUrl);
                    if (reply == null)
                    {
                        context.Response.ContentLength64 = 2;
                        context.Response.OutputStream.Write(new byte[1], 0, 1);
                        context.Response.Abort();
                        continue;
                    }
                    var body = Encoding.UTF8.GetBytes(reply);
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
            SynchronizationContext.SetSynchronizationContext(new PoolContext());
            ApiRequest.IsReachable = _ => true;
            ApiRequest.BaseUrl = $"http://127.0.0.1:{port}";
        }

        public string NextRequest()
        {
            Assert.True(Requests.TryTake(out var path, TimeSpan.FromSeconds(10)), "no request came");
            return path;
        }

        public void Dispose()
        {
            _listener.Close();
            ApiRequest.BaseUrl = null;
        }

        /// <summary>
        /// Runs what is posted on the thread pool with itself as the context there, as the UI
        /// thread keeps its own.
        /// </summary>
        private sealed class PoolContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    SetSynchronizationContext(this);
                    d(state);
                });
            }
        }
    }
}
