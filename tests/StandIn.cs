/*
 * Starts the server under mono on a free loopback port and returns only once it has written its
 * first line of output; Restart kills it and starts it again on the same port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmCtIncBD.Tests
{
    // Runs the payroll app server's stand-in under mono on a free loopback port.
    public sealed class StandIn : IDisposable
    {
        Process process;

        public string Port { get; }

        public StandIn()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Port 0 lets the system pick a free port, which the listener then releases so the
            // child process can bind it.
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        void Start()
        {
            string exe = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/KNmCtIncWCF/bin/Debug/net48/KNmCtIncWCF.exe");
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {Port}") { RedirectStandardInput = true, RedirectStandardOutput = true });
            if (process.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("The stand-in did not start");
        }

        public void Restart()
        {
            Dispose();
            Start();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
