using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using KGnApladBD;
using Xunit;

namespace KGnApladBD.Tests
{
    /// <summary>
    /// Runs the stand-in server (stubs/AppServer) under mono on a free port of this machine.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const String User = "ana", Password = "secreto";
        public readonly int Port = FreePort();
        Process process;

        public StandIn()
        {
            Start(Password);
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Starts the server, ending the one before, and waits for its line.</summary>
        public void Start(String password)
        {
            Dispose();
            String bin = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
            String configuration = Path.GetFileName(Path.GetDirectoryName(bin));
            String exe = Path.Combine(bin, "..", "..", "..", "..", "stubs", "AppServer", "bin", configuration, "net48", "AppServer.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
            foreach (String arg in new[] { Path.GetFullPath(exe), Port.ToString(), User, password })
            {
                start.ArgumentList.Add(arg);
            }
            process = Process.Start(start);
            Assert.NotNull(process.StandardOutput.ReadLine());
        }

        /// <summary>A KGnAplad joined to this server as the host joins it, logged in.</summary>
        public KGnAplad Login()
        {
            KGnAplad server = new KGnAplad();
            server.Set_Appserver("localhost", Port.ToString());
            Assert.Equal(0, server.ProgramLogin(new Object[] { User, Password }, out _, out String error));
            Assert.Equal("", error);
            return server;
        }

        /// <summary>Shortens the timeout of the server's channel, so that its next call times out once sent.</summary>
        public static void TimeOut(KGnAplad server)
        {
            Object channel = typeof(KGnAplad).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(1);
        }

        public void Dispose()
        {
            if (process != null)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
