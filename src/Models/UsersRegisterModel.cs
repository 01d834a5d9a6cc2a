/*
 * Keeps the user list as a JSON array of UserRegister in Users.json in the startup folder, with
 * password handled by ClaveProtegida. The file is seeded with placeholder entries id 0 and id
 * 999999, and save numbers new users on the assumption that 999999 sorts last. save appends a
 * user, load replaces Users with the file sorted by id, and delete removes one user by name
 * straight from the file without touching Users.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aplicativo.Models
{
    public class UsersRegisterModel
    {
        public List<UserRegister> Users { get; set; }
        public UsersRegisterModel()
        {
            if (!System.IO.File.Exists(Application.StartupPath + "\\Users.json"))
            {
                Users = new List<UserRegister>();
                Users.Add(new UserRegister { id =0, username = "Seleccione...", password =null });
                Users.Add(new UserRegister { id = 999999, username = "Otro", password = null });
                string jsonData = JsonConvert.SerializeObject(Users);
                System.IO.File.WriteAllText(Application.StartupPath + "\\Users.json", jsonData);
            }
        }

        public void save(string username, string password)
        {
            string userFilePath = Application.StartupPath + "\\Users.json";
            if (System.IO.File.Exists(userFilePath))
            {
                var content = System.IO.File.ReadAllText(userFilePath);
                var srialResponse = JsonConvert.DeserializeObject<List<UserRegister>>(content);
                var sortListUsers = srialResponse.OrderBy(x => x.id).ToList();
                int count = sortListUsers.Count();
                // Sorting puts the 999999 entry last, so index count-2 holds the highest real id:
                // ids 0, 1, 2, 999999 give index 2, id 2, and the new user gets 3. At least two
                // entries must exist for that index.
                int lastID = sortListUsers[count-2].id;
                lastID++;
                // Users is null when the file already existed at construction and load() wasn't called.
                Users = Users ?? sortListUsers;
                // When Users was already set, that in-memory list, not the file just read, gains
                // the user and is written back; the new entry sits after 999999 until load sorts
                // it.
                Users.Add(new UserRegister { id = lastID, username = username, password = password });
                var resul = JsonConvert.SerializeObject(Users);
                System.IO.File.WriteAllText(Application.StartupPath + "\\Users.json", resul);

            }
        }

        public void load()
        {

            string val = Application.StartupPath + "\\Users.json";
            if (System.IO.File.Exists(val))
            {
                var content = System.IO.File.ReadAllText(val);
                var CMasterR = JsonConvert.DeserializeObject<List<UserRegister>>(content);
                Users = new List<UserRegister>();
                Users = CMasterR.OrderBy(x => x.id).ToList();
            }
        }

        public List<UserRegister> delete(string username, string password)
        {
            List<UserRegister> variable = new List<UserRegister>();
            string userFilePath = Application.StartupPath + "\\Users.json";
            if (System.IO.File.Exists(userFilePath))
            {

                var content = System.IO.File.ReadAllText(userFilePath);
                var srialResponse = JsonConvert.DeserializeObject<List<UserRegister>>(content);
                // variable is the same list as srialResponse, so the list returned below lacks the
                // removed user; with no file it stays empty.
                variable = srialResponse;
                // Single throws when no entry, or more than one, has this username, before
                // anything is written.
                var userremove = srialResponse.Single(r => r.username == username);
                srialResponse.Remove(userremove);
                var resul = JsonConvert.SerializeObject(srialResponse);
                System.IO.File.WriteAllText(Application.StartupPath + "\\Users.json", resul);
            }
            
            return variable.OrderBy(x => x.id).ToList();
        }
    }

    public class UserRegister
    {
        public int id { get; set; }
        public string username { get; set; }
        [JsonConverter(typeof(ClaveProtegida))]
        public string password { get; set; }
    }

    /// <summary>
    /// Writes a password to Users.json protected with DPAPI for the current Windows user, and reads
    /// it back in plain text. A value that isn't protected, from a file written before, is read as
    /// it stands.
    /// </summary>
    public class ClaveProtegida : JsonConverter<string>
    {
        /// <summary>
        /// Stores the password as Base64 of the DPAPI output, so the file can't be read back under
        /// another Windows account.
        /// </summary>
        public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) =>
            writer.WriteValue(Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser)));

        public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var valor = (string)reader.Value;
            // FormatException means the text isn't Base64 and CryptographicException that it can't
            // be unprotected for this user; either way the stored text becomes the password, so a
            // file from another account yields its Base64 string.
            try { return valor == null ? null : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(valor), null, DataProtectionScope.CurrentUser)); }
            catch (Exception e) when (e is FormatException || e is CryptographicException) { return valor; }
        }
    }
}
