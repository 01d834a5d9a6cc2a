/*
 * Checks the local JSON stores ConfigModel, UsersRegisterModel and LogsModel, which all live in
 * files in the application's start folder. Each test deletes or rewrites its file first so that
 * earlier runs do not leak in. Parallel test runs are disabled for the whole assembly, because
 * these tests and the server tests write the same files.
 */
using Aplicativo.Code;
using Aplicativo.Models;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aplicativo.Tests
{
    public class LocalStoreTests
    {
        static string Ruta(string archivo) => Application.StartupPath + "\\" + archivo;

        [Fact]
        public void ConfigModel_load_reads_the_saved_settings_and_keeps_the_fixed_domain()
        {
            File.Delete(Ruta("config.json"));
            new ConfigModel { USUARIO = "taquilla1", MARGENIZQ = "5", NRO_SALTOSFIN = 3, DOMINIO = "otro.example" }.save();

            var config = new ConfigModel();
            config.load();

            Assert.Equal("taquilla1", config.USUARIO);
            Assert.Equal("5", config.MARGENIZQ);
            Assert.Equal(3, config.NRO_SALTOSFIN);
            // The domain saved as otro.example does not come back: load always yields this fixed
            // value, while the other fields round-trip.
            Assert.Equal("lottery-server.example", config.DOMINIO);
        }

        [Fact]
        public void UsersRegisterModel_saves_loads_and_deletes_users_between_the_two_fixed_entries()
        {
            File.Delete(Ruta("Users.json"));
            var users = new UsersRegisterModel();
            users.save("ana", "clave-ana");
            users.save("luis", "2");
            // The password must not appear in plain text in the file, yet it is read back as
            // clave-ana below.
            Assert.DoesNotContain("clave-ana", File.ReadAllText(Ruta("Users.json")));

            // A fresh instance appends to the existing file instead of replacing it, so eva
            // follows ana and luis.
            new UsersRegisterModel().save("eva", "3");

            var leidos = new UsersRegisterModel();
            leidos.load();
            Assert.Equal("clave-ana", leidos.Users[1].password);
            Assert.Equal(new[] { "Seleccione...", "ana", "luis", "eva", "Otro" }, leidos.Users.Select(u => u.username));
            // Saved users get ids 1 to 3, placed between the fixed entries Seleccione... with id 0
            // and Otro with id 999999.
            Assert.Equal(new[] { 0, 1, 2, 3, 999999 }, leidos.Users.Select(u => u.id));

            var restantes = leidos.delete("ana", "clave-ana");
            Assert.Equal(new[] { "Seleccione...", "luis", "eva", "Otro" }, restantes.Select(u => u.username));
            leidos.load();
            // The delete is written to disk: reloading gives the three fixed and remaining
            // entries, 4 in all.
            Assert.Equal(4, leidos.Users.Count);
        }

        [Fact]
        public void LogsModel_saves_entries_with_the_user_and_without_one_when_nobody_is_logged_in()
        {
            File.Delete(Ruta("Logs.json"));
            var logs = new LogsModel();
            logs.save("fallo", "pila", "Prueba", new Utils { oUserControl = new UserControl { username = "taquilla1" } });
            logs.save("otro fallo", "pila", "Prueba", new Utils());

            logs.load();
            Assert.Equal(new[] { 1, 2 }, logs.Log.Select(l => l.id));
            Assert.Equal("taquilla1", logs.Log[0].username);
            // With no user on the Utils, the entry is still saved, just with a null username.
            Assert.Null(logs.Log[1].username);
            Assert.Equal("otro fallo", logs.Log[1].error);
        }

        /// <summary>
        /// Case 999: adding one gives 1000 entries, all kept, with the first id 1. Case 1000:
        /// adding one gives 1001 entries, the oldest 500 are dropped, and 501 remain, running from
        /// id 501 to 1001.
        /// </summary>
        [Theory]
        [InlineData(999, 1000, 1)]
        [InlineData(1000, 501, 501)]
        public void LogsModel_drops_the_oldest_500_entries_once_1000_are_stored(int guardados, int quedan, int primero)
        {
            File.WriteAllText(Ruta("Logs.json"), JsonConvert.SerializeObject(Enumerable.Range(1, guardados).Select(i => new Logs { id = i })));
            var logs = new LogsModel();
            logs.save("fallo", "pila", "Prueba", new Utils());

            logs.load();
            Assert.Equal(quedan, logs.Log.Count);
            Assert.Equal(primero, logs.Log.First().id);
            Assert.Equal(guardados + 1, logs.Log.Last().id);
        }
    }
}
