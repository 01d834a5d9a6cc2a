/*
 * Starts the LotteryServer build as a child process on a free loopback port and waits until it
 * accepts TCP connections. It then hands the tests a base URL, logged-in sessions, and helpers to
 * build plays and sell tickets. xUnit disposes it once the test class is done, which kills the
 * process.
 */
using Aplicativo.Code;
using Aplicativo.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Aplicativo.Tests
{
    /// <summary>
    /// Starts the built stand-in server from stubs/ on a free loopback port, and stops it at the end.
    /// </summary>
    public class ServidorFixture : IDisposable
    {
        readonly Process proceso;
        public string Url { get; }

        public ServidorFixture()
        {
            var raiz = AppDomain.CurrentDomain.BaseDirectory;
            // Climbs from the test output folder up to the one holding Aplicativo.sln, so the
            // server must sit below it, already built to this path.
            while (!File.Exists(Path.Combine(raiz, "Aplicativo.sln")))
                raiz = Path.GetDirectoryName(raiz);
            int puerto = PuertoLibre();

            var dll = Path.Combine(raiz, "stubs", "LotteryServer", "bin", "Debug", "net10.0", "LotteryServer.dll");
            var inicio = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{puerto}") { UseShellExecute = false };
            inicio.EnvironmentVariables["Logging__LogLevel__Default"] = "Warning";
            proceso = Process.Start(inicio);
            // The URL says https while the server listens on plain HTTP; each Utils built here
            // sets EndPoint to http:, as the example program does.
            Url = $"https://127.0.0.1:{puerto}/";

            // Tries a TCP connection every 200 ms. The exception filter lets the SocketException
            // escape once 30 seconds pass or the process has exited, so a failed start throws
            // instead of looping forever.
            for (var limite = DateTime.Now.AddSeconds(30); ; Thread.Sleep(200))
            {
                try { using (new TcpClient("127.0.0.1", puerto)) return; }
                catch (SocketException) when (DateTime.Now < limite && !proceso.HasExited) { }
            }
        }

        public static int PuertoLibre()
        {
            // Port 0 makes the system pick a free port, which is read back and then released for
            // the server to take.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return puerto;
        }

        /// <summary>A caller's part: its own Utils on plain HTTP, a DAO sharing it, the login stored.</summary>
        public RootObjectDAO Sesion(out Utils oUtils)
        {
            // Each call logs in again and gets a new token, so sessions do not share Utils state
            // such as solicitud or intentos.
            oUtils = new Utils { EndPoint = "http:" };
            var dao = new RootObjectDAO(oUtils);
            string code = "";
            oUtils.oUserControl = dao.LogueoFromJson(Url + "login", "username=taquilla1&password=1234", ref code);
            return dao;
        }

        public static TicketDescompuestoModel Jugada(int sorteo, string numero, double monto) =>
            new TicketDescompuestoModel { sorteo_id = sorteo, number = numero, amount = monto };

        public Tickets Vender(RootObjectDAO dao, params TicketDescompuestoModel[] jugadas) =>
            dao.GenerarTicketOL(Url + "tickets", JsonConvert.SerializeObject(jugadas));

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }
}
