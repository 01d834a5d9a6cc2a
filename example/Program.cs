using Aplicativo;
using Aplicativo.Code;
using Aplicativo.Models;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Example
{
    /// <summary>
    /// A caller's part: logs in, loads the draws, pre-validates two plays, sells the valid ones,
    /// lists today's tickets and prints the sales totals.
    /// Usage: Example.exe host:puerto usuario clave
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Exit codes: 2 for a wrong argument count, 1 for a rejected login, 0 when every step
        /// completes.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Uso: Example.exe host:puerto usuario clave");
                return 2;
            }
            string url = "https://" + args[0] + "/";
            var oUtils = new Utils { EndPoint = "http:" };
            var dao = new RootObjectDAO(oUtils);

            // Passed by ref; the tests show it receives the server's message on a rejected login
            // and keeps its value when the reply is not JSON.
            string code = "";
            // EscapeDataString keeps an & or = inside the user name or password from splitting the
            // form body into extra fields.
            var usuario = dao.LogueoFromJson(url + "login", "username=" + Uri.EscapeDataString(args[1]) + "&password=" + Uri.EscapeDataString(args[2]), ref code);
            if (usuario == null)
            {
                Console.WriteLine("Acceso rechazado: " + code);
                return 1;
            }
            // Later calls read the user from this shared Utils; the tests show that a call without
            // a token gets back an empty object.
            oUtils.oUserControl = usuario;
            Console.WriteLine($"Vendedor: {usuario.name} ({usuario.username}), moneda {usuario.moneda.siglas}");

            var sorteos = dao.Sorteo(url + "sorteos").sorteos;
            Console.WriteLine("Sorteos: " + string.Join(", ", sorteos.Select(s => $"{s.id} {s.name} ({s.type})")));

            // First throws InvalidOperationException when no draw has type ANIMALES.
            int sorteo = sorteos.First(s => s.type == "ANIMALES").id;
            var jugadas = new[]
            {
                new TicketDescompuestoModel { sorteo_id = sorteo, number = "5", amount = 10 },
                new TicketDescompuestoModel { sorteo_id = sorteo, number = "99", amount = 10 },
            };
            // Whether each play counts as valid is decided by the server; both lists come back,
            // and only the valid one is sold.
            var validacion = dao.PreValidarJugadas(url + "jugadas/validar", JsonConvert.SerializeObject(jugadas));
            Console.WriteLine("Jugadas válidas: " + string.Join(", ", validacion.valid.Select(j => $"{j.sorteo} {j.number} {j.name} x {j.amount}")));
            Console.WriteLine("Jugadas inválidas: " + string.Join(", ", validacion.invalid.Select(j => $"sorteo {j.sorteo_id} {j.number} x {j.amount}")));

            var vendido = dao.GenerarTicketOL(url + "tickets", JsonConvert.SerializeObject(validacion.valid)).ticket;
            Console.WriteLine($"Ticket {vendido.id}: serial {vendido.serial}, monto {vendido.amount}");

            // Local date in yyyy-MM-dd, used as both since and until so the list covers this
            // single day.
            string hoy = DateTime.Now.ToString("yyyy-MM-dd");
            var lista = dao.GetTicketList(url + $"tickets?since={hoy}&until={hoy}");
            Console.WriteLine("Tickets de hoy: " + string.Join(", ", lista.tickets.Select(t => $"{t.id} {t.serial} {t.amount} {t.status}")));

            var ventas = dao.GetVenta(url + "ventas").ventas;
            Console.WriteLine($"Ventas: {ventas.ventas}, premios: {ventas.premios}, comisión: {ventas.comision}");
            return 0;
        }
    }
}
