/*
 * xUnit class fixture that starts the server program under mono on a free loopback port, waits
 * until it reports that it is listening, and then sets the two environment variables so the
 * licence and logging code reach it. Its standard output is collected line by line so tests can
 * wait for a given line. Dispose kills the process and clears the variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Runs stubs/Servers on a free loopback port and points LICENSE_API_URI and ERROR_LOG_URI at it.
    /// </summary>
    public class StandInServers : IDisposable
    {
        readonly Process process;
        readonly List<string> lines = new();

        public StandInServers()
        {
            int port = FreePort();
            process = Process.Start(new ProcessStartInfo("mono", $"Servers.exe {port}")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            // Output arrives on another thread, hence the lock shared with Printed.
            process.OutputDataReceived += (_, e) => { lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            // Tests must not send requests before the server listens; after ten seconds without
            // this line the fixture fails.
            Assert.True(Printed($"Listening on http://127.0.0.1:{port}/"));
            Environment.SetEnvironmentVariable("LICENSE_API_URI", $"http://127.0.0.1:{port}/first_deployment_stage/myresource/");
            Environment.SetEnvironmentVariable("ERROR_LOG_URI", $"http://127.0.0.1:{port}/prod/myresource/");
        }

        /// <summary>
        /// Port 0 lets the OS choose a free port. It is released before returning so the caller can
        /// bind it, or leave it unused as WithNothingListening does.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public bool Printed(string line)
        {
            return SpinWait.SpinUntil(() => { lock (lines) return lines.Contains(line); }, TimeSpan.FromSeconds(10));
        }

        public void Dispose()
        {
            process.Kill();
            Environment.SetEnvironmentVariable("LICENSE_API_URI", null);
            Environment.SetEnvironmentVariable("ERROR_LOG_URI", null);
        }
    }
}
