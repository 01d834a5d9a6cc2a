/*
 * Drives RootObjectDAO through each server route the application uses, against the server process
 * that ServidorFixture starts. The tests check the parsed replies and also the side effects on the
 * shared Utils and on the log and timing files. Most tests open their own session, sell fresh
 * tickets and read them back by id, so they do not rely on what earlier tests sold. Failure paths
 * are checked through what the DAO returns: null results, empty objects, the ref code string and
 * the solicitud flag.
 */
using Aplicativo.Code;
using Aplicativo.Models;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace Aplicativo.Tests
{
    /// <summary>Jobs 1 to 19: RootObjectDAO against the stand-in server, as a caller joins it.</summary>
    public class ServidorJobTests : IClassFixture<ServidorFixture>
    {
        /// <summary>
        /// One server serves the whole class, so tickets, sales and notification state build up
        /// across tests; the assertions use deltas or the ids of their own tickets.
        /// </summary>
        readonly ServidorFixture srv;
        public ServidorJobTests(ServidorFixture srv) { this.srv = srv; }

        static string Ruta(string archivo) => Application.StartupPath + "\\" + archivo;
        static string Hoy => DateTime.Now.ToString("yyyy-MM-dd");

        [Fact]
        public void Login_with_the_right_password_gives_a_flat_user_with_token_and_currency()
        {
            srv.Sesion(out var oUtils);
            var user = oUtils.oUserControl;
            // solicitud is set after a successful request; the failing login below leaves it
            // false.
            Assert.True(oUtils.solicitud);
            Assert.Equal("taquilla1", user.username);
            Assert.Equal("Bearer", user.token_type);
            Assert.False(string.IsNullOrEmpty(user.token));
            Assert.Equal("Bs", user.moneda.siglas);
            Assert.Equal(500, user.moneda.quota_max);
        }

        [Fact]
        public void Login_with_a_wrong_password_gives_null_and_the_server_message_in_code()
        {
            var oUtils = new Utils { EndPoint = "http:" };
            string code = "";
            // A 401 with a message body: the DAO returns null and copies the message into code.
            var user = new RootObjectDAO(oUtils).LogueoFromJson(srv.Url + "login", "username=taquilla1&password=mala", ref code);
            Assert.Null(user);
            Assert.Equal("Usuario o clave incorrectos", code);
            Assert.False(oUtils.solicitud);
        }

        [Fact]
        public void Login_answered_with_an_error_page_gives_null_and_leaves_code_as_passed()
        {
            int puerto = ServidorFixture.PuertoLibre();
            var pagina = new HttpListener();
            pagina.Prefixes.Add($"http://127.0.0.1:{puerto}/");
            pagina.Start();
            // Answers exactly one request with a 502 and an HTML body; waiting on the task makes
            // sure the reply was sent before the listener stops.
            var atendida = Task.Run(() =>
            {
                var contexto = pagina.GetContext();
                contexto.Response.StatusCode = 502;
                var html = Encoding.UTF8.GetBytes("<html><body>Bad Gateway</body></html>");
                contexto.Response.OutputStream.Write(html, 0, html.Length);
                contexto.Response.Close();
            });

            string code = "previo";
            var user = new RootObjectDAO(new Utils { EndPoint = "http:" }).LogueoFromJson($"https://127.0.0.1:{puerto}/login", "username=taquilla1&password=1234", ref code);
            atendida.Wait();
            pagina.Stop();
            Assert.Null(user);
            // The body is not JSON, so code keeps the value it had before the call.
            Assert.Equal("previo", code);
        }

        [Fact]
        public void Seller_account_is_read()
        {
            var user = srv.Sesion(out _).GetUserFromJson(srv.Url + "user?username=taquilla1");
            Assert.Equal("taquilla1", user.username);
            Assert.True(user.enable);
            Assert.Equal(1, user.moneda.id);
        }

        [Fact]
        public void Draws_are_loaded_and_the_time_is_written()
        {
            // Deleted first so that the timing line asserted below can only come from this call.
            File.Delete(Ruta("Tiempos.txt"));
            var operadora = srv.Sesion(out _).Sorteo(srv.Url + "sorteos");
            Assert.Contains(operadora.sorteos, s => s.type == "ANIMALES");
            Assert.Contains(operadora.sorteos, s => s.type == "TRIPLES");
            Assert.Contains("OBTENER SORTEOS -> Tiempo en llegar la respuesta", File.ReadAllText(Ruta("Tiempos.txt")));
        }

        [Fact]
        public void Animals_are_loaded()
        {
            var lista = srv.Sesion(out _).Animalito(srv.Url + "animalitos");
            // The list holds 38 animals: 0 and 00 plus 1 to 36.
            Assert.Equal(38, lista.animalitos.Count);
            Assert.Contains(lista.animalitos, a => a.number == "00");
        }

        [Fact]
        public void Products_are_loaded()
        {
            var productos = srv.Sesion(out _).GetProductsList(srv.Url + "productos");
            Assert.Equal(new[] { 1, 2 }, productos.Select(p => p.id));
        }

        [Fact]
        public void Plays_are_prevalidated_into_valid_and_invalid()
        {
            // In the server's data, draw 1 is ANIMALES, so 5 is valid; draw 3 is TRIPLES, so the
            // two-digit 12 is invalid.
            var jugadas = new[] { ServidorFixture.Jugada(1, "5", 10), ServidorFixture.Jugada(3, "12", 10) };
            var r = srv.Sesion(out _).PreValidarJugadas(srv.Url + "jugadas/validar", JsonConvert.SerializeObject(jugadas));
            Assert.Equal("5", Assert.Single(r.valid).number);
            Assert.Equal("ANIMALES", r.valid[0].type);
            Assert.Equal("12", Assert.Single(r.invalid).number);
        }

        [Fact]
        public void A_ticket_is_sold_and_one_with_an_invalid_play_is_refused()
        {
            var dao = srv.Sesion(out _);
            var t = srv.Vender(dao, ServidorFixture.Jugada(1, "5", 10), ServidorFixture.Jugada(3, "124", 5));
            Assert.Equal("ACTIVO", t.ticket.status);
            // The amount is the sum of the plays: 10 + 5 = 15.
            Assert.Equal(15, t.ticket.amount);
            Assert.False(string.IsNullOrEmpty(t.ticket.serial));
            Assert.Equal(2, t.jugadas.Count);

            // The same sale with 12 in the TRIPLES draw is refused, and the DAO hands back a
            // Tickets whose ticket is null.
            Assert.Null(srv.Vender(dao, ServidorFixture.Jugada(1, "5", 10), ServidorFixture.Jugada(3, "12", 5)).ticket);
        }

        [Fact]
        public void A_play_sold_by_form_gives_a_serial_and_a_refused_one_error_1()
        {
            var dao = srv.Sesion(out _);
            var ok = dao.GenerarTicketSem(srv.Url + "tickets/sem", "sorteo_id=2&number=00&amount=3");
            Assert.Equal("0", ok.error);
            Assert.False(string.IsNullOrEmpty(ok.serial));
            // 77 is not one of the animal numbers, so the form sale gets error "1".
            Assert.Equal("1", dao.GenerarTicketSem(srv.Url + "tickets/sem", "sorteo_id=2&number=77&amount=3").error);
        }

        [Fact]
        public void Tickets_are_listed_by_date_in_both_forms()
        {
            var dao = srv.Sesion(out _);
            var t = srv.Vender(dao, ServidorFixture.Jugada(2, "7", 4)).ticket;
            var lista = dao.GetTicketList(srv.Url + $"tickets?since={Hoy}&until={Hoy}");
            Assert.Contains(lista.tickets, x => x.id == t.id && x.serial == t.serial);
            var manana = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            // A range set to tomorrow must come back empty, which shows the date filter is
            // applied.
            Assert.Empty(dao.GetTicketList(srv.Url + $"tickets?since={manana}&until={manana}").tickets);

            // The POST form route returns raw JSON, which the test parses itself with
            // RootTicketList.
            var crudo = dao.GetListFromJson(srv.Url + "tickets/buscar", $"since={Hoy}&until={Hoy}");
            Assert.Contains(JsonConvert.DeserializeObject<RootTicketList>(crudo).tickets, x => x.id == t.id);
        }

        [Fact]
        public void Ticket_detail_lists_its_plays()
        {
            var dao = srv.Sesion(out _);
            var t = srv.Vender(dao, ServidorFixture.Jugada(1, "0", 2), ServidorFixture.Jugada(4, "45", 3));
            var detalle = dao.GetDetalleList(srv.Url + $"tickets/{t.ticket.id}");
            Assert.Equal(new[] { "0", "45" }, detalle.jugadas.Select(j => j.number));
        }

        [Fact]
        public void Last_number_is_the_last_ticket_sold()
        {
            var dao = srv.Sesion(out _);
            var t = srv.Vender(dao, ServidorFixture.Jugada(2, "9", 1));
            // The server reports how many tickets it has, which equals the id of the newest one,
            // since ids run from 1 upward.
            Assert.Equal(t.ticket.id, dao.GetLastNumber(srv.Url + "tickets/ultimo").number);
        }

        [Fact]
        public void A_ticket_is_reprinted_and_duplicated()
        {
            var dao = srv.Sesion(out _);
            var t = srv.Vender(dao, ServidorFixture.Jugada(3, "321", 6));
            var copia = dao.ReimprimirTicket(srv.Url + $"tickets/{t.ticket.id}/reimprimir");
            Assert.Equal(t.ticket.serial, copia.ticket.serial);
            var duplicado = dao.GetTicketDuplicate(srv.Url + $"tickets/{t.ticket.id}/duplicado");
            Assert.Equal("321", Assert.Single(duplicado.loterias).number);
        }

        [Fact]
        public void A_ticket_plays_are_repeated_in_both_forms_and_an_unknown_ticket_gives_null()
        {
            var dao = srv.Sesion(out var oUtils);
            var t = srv.Vender(dao, ServidorFixture.Jugada(1, "36", 8), ServidorFixture.Jugada(3, "555", 2));
            var repetir = dao.CopiarJugadas(srv.Url + $"tickets/{t.ticket.id}/repetir");
            // The plays come back grouped by type, one property per type.
            Assert.Equal("36", Assert.Single(repetir.ANIMALES).number);
            Assert.Equal("555", Assert.Single(repetir.TRIPLES).number);

            var nuevo = dao.NewCopiarJugadas<NewRepetirModel>(srv.Url + $"tickets/{t.ticket.id}/repetir/nuevo");
            // The newer form maps each number to its summed amount: 8 for 36 and 2 for 555.
            Assert.Equal(8, (double)nuevo.ANIMALES["36"]);
            Assert.Equal(2, (double)nuevo.TRIPLES["555"]);

            // Reset first so that the assertion below shows the request itself succeeded even
            // though the result is null, because the server replies [] for an unknown ticket.
            oUtils.solicitud = false;
            Assert.Null(dao.NewCopiarJugadas<NewRepetirModel>(srv.Url + "tickets/99999/repetir/nuevo"));
            Assert.True(oUtils.solicitud);
        }

        [Fact]
        public void A_ticket_is_voided_once_and_the_second_void_is_refused()
        {
            var dao = srv.Sesion(out _);
            var id = srv.Vender(dao, ServidorFixture.Jugada(2, "11", 5)).ticket.id;
            var cuerpo = JsonConvert.SerializeObject(new { id });
            Assert.Equal($"Ticket {id} anulado", dao.GetMessageAnull(srv.Url + "tickets/anular", cuerpo).message);
            // The second void is refused because the status is no longer ACTIVO; this call goes
            // through another DAO method to the same route.
            Assert.Contains("no se puede anular", dao.Ticket2DeleteOrPay(srv.Url + "tickets/anular", cuerpo).message);
            Assert.Equal("ANULADO", dao.ReimprimirTicket(srv.Url + $"tickets/{id}/reimprimir").ticket.status);
        }

        [Fact]
        public void A_winning_ticket_is_paid_and_a_wrong_serial_is_refused()
        {
            var dao = srv.Sesion(out _);
            // Draw 1 has result 5, so the play 5 x 10 wins 30 per unit, 300 in all, and 6 wins
            // nothing.
            var t = srv.Vender(dao, ServidorFixture.Jugada(1, "5", 10), ServidorFixture.Jugada(1, "6", 10)).ticket;
            // Sent as a form with serial 0, it is refused on the serial, and the status stays
            // ACTIVO.
            Assert.Contains("serial", dao.GetMessagePay(srv.Url + "tickets/pagar", $"id={t.id}&serial=0").message);
            Assert.Equal("ACTIVO", dao.ReimprimirTicket(srv.Url + $"tickets/{t.id}/reimprimir").ticket.status);

            // The payment is sent as JSON this time; the same route also accepts it.
            var pago = dao.Ticket2DeleteOrPay(srv.Url + "tickets/pagar", JsonConvert.SerializeObject(new { t.id, t.serial }));
            Assert.Contains("300.00", pago.message);
            Assert.Equal("PAGADO", dao.ReimprimirTicket(srv.Url + $"tickets/{t.id}/reimprimir").ticket.status);
        }

        [Fact]
        public void Sales_are_totalled_per_draw_and_per_product()
        {
            var dao = srv.Sesion(out _);
            var antes = dao.GetVenta(srv.Url + "ventas").ventas;
            var sorteosAntes = dao.GetVentaSorteos(srv.Url + "ventas/sorteos").ventas;
            srv.Vender(dao, ServidorFixture.Jugada(4, "12", 20), ServidorFixture.Jugada(2, "1", 5));

            var despues = dao.GetVenta(srv.Url + "ventas").ventas;
            // The two new plays add 20 + 5 = 25 to the sales total, and commission is 10% of
            // sales.
            Assert.Equal(antes.ventas + 25, despues.ventas);
            Assert.Equal(despues.ventas * 0.10m, despues.comision);
            var porSorteo = dao.GetVentaSorteos(srv.Url + "ventas/sorteos").ventas;
            // The key for draw 4 is its name, which ends with its hour; a draw with no earlier
            // sales counts as 0 before the sale.
            var terminales = porSorteo.Keys.Single(k => k.EndsWith("04:00 PM"));
            Assert.Equal((sorteosAntes.TryGetValue(terminales, out var v) ? v : 0) + 20, porSorteo[terminales]);
            var cuadres = dao.GetCuadresPorProducto(srv.Url + "ventas/productos");
            Assert.Equal(new[] { "ANIMALITOS", "TRIPLES" }, cuadres.Select(c => c.product.name));
            // The per-product totals add up to the overall sales figure.
            Assert.Equal(despues.ventas, cuadres.Sum(c => c.ventas));
        }

        [Fact]
        public void Lottery_list_and_results_are_read()
        {
            var dao = srv.Sesion(out _);
            var loterias = dao.GetLoteryList(srv.Url + "loterias").loterias;
            // There are four draws, and each draw's name is its lottery and hour joined by a
            // space.
            Assert.Equal(4, loterias.Count);
            Assert.All(loterias, l => Assert.Equal(l.lotery + " " + l.lotery_hour, l.sorteo));
            var resultados = dao.GetLoteryListNew(srv.Url + "resultados");
            // Only draws that have a result are listed, such as draw 1 with 5.
            Assert.Contains(resultados, r => r.lottery.type == "ANIMALES" && r.result == "5");
            Assert.All(resultados, r => Assert.NotNull(r.result));
        }

        [Fact]
        public void Notifications_are_loaded_then_marked_seen()
        {
            var dao = srv.Sesion(out _);
            var antes = dao.CargarNotificaciones(srv.Url + "notificaciones");
            Assert.True(antes.pending);
            Assert.Equal(2, antes.notifications.Count(n => !n.saw));
            // This marks every notification seen for the rest of the class, because the fixture is
            // shared.
            var vistas = dao.SawNotificaciones(srv.Url + "notificaciones/vistas");
            Assert.False(vistas.pending);
            Assert.False(dao.CargarNotificaciones(srv.Url + "notificaciones").pending);
        }

        [Fact]
        public void A_ticket_is_emailed_and_addresses_are_sorted_into_valid_and_invalid()
        {
            var dao = srv.Sesion(out _);
            var id = srv.Vender(dao, ServidorFixture.Jugada(2, "3", 1)).ticket.id;
            var email = dao.PostSendEmail(srv.Url + $"tickets/{id}/email", "a@b.com, x; c@d.org");
            Assert.Equal(new[] { "a@b.com", "c@d.org" }, email.valid);
            Assert.Equal(new[] { "x" }, email.invalid);
        }

        [Fact]
        public void A_call_without_a_token_returns_the_empty_object_and_leaves_solicitud_false()
        {
            // A user with no token makes the server answer 401; the DAO returns an object whose
            // ventas is null and leaves solicitud false.
            var oUtils = new Utils { EndPoint = "http:", oUserControl = new UserControl() };
            var ventas = new RootObjectDAO(oUtils).GetVenta(srv.Url + "ventas");
            Assert.Null(ventas.ventas);
            Assert.False(oUtils.solicitud);
        }

        [Fact]
        public void A_failure_is_logged_only_at_the_last_attempt_even_with_nobody_logged_in()
        {
            File.Delete(Ruta("Logs.json"));
            File.Delete(Ruta("Log.txt"));
            // One attempt below MaxIntentos: the failure is not logged, Logs.json holds an empty
            // array, and Log.txt is not created.
            var oUtils = new Utils { EndPoint = "http:", intentos = 1 };
            var dao = new RootObjectDAO(oUtils);

            Assert.Null(dao.GetLoteryList(srv.Url + "loterias").loterias);
            Assert.Equal("[]", File.ReadAllText(Ruta("Logs.json")));
            Assert.False(File.Exists(Ruta("Log.txt")));

            // At the last attempt, one entry naming GetLoteryList is written, even though
            // oUserControl is null, and Log.txt gets an Error: line.
            oUtils.intentos = oUtils.MaxIntentos;
            dao.GetLoteryList(srv.Url + "loterias");
            var logs = new LogsModel();
            logs.load();
            Assert.Equal("GetLoteryList", Assert.Single(logs.Log).origin);
            Assert.Contains("Error: ", File.ReadAllText(Ruta("Log.txt")));
        }
    }
}
