/*
 * Keeps an error log as a JSON array of Logs in Logs.json in the startup folder. The constructor
 * creates an empty array file when none exists, save appends one entry by reading, trimming and
 * rewriting the whole file, and load fills Log from the file sorted by id. save never updates Log,
 * so Log reflects the file only as of construction or the last load, and stays null after
 * construction when the file already existed.
 */
using System.Linq;
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using Newtonsoft.Json;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Aplicativo.Models
{
    public class LogsModel
    {
        public List<Logs> Log { get; set; }
        public LogsModel()
        {
            if (!System.IO.File.Exists(Application.StartupPath + "\\Logs.json"))
            {
                Log = new List<Logs>();
                string jsonData = JsonConvert.SerializeObject(Log);
                System.IO.File.WriteAllText(Application.StartupPath + "\\Logs.json", jsonData);
            }
        }

        public void save(string error, string pila_llamada, string origin, Code.Utils Utils)
        {
            string userFilePath = Application.StartupPath + "\\Logs.json";
            // When the file is missing the entry is dropped and nothing is written.
            if (System.IO.File.Exists(userFilePath))
            {
                var content = System.IO.File.ReadAllText(userFilePath);
                var srialResponse = JsonConvert.DeserializeObject<List<Logs>>(content);

                int lastID = 0;
                if (srialResponse.Count > 0)
                {
                    srialResponse = srialResponse.OrderBy(x => x.id).ToList();
                    lastID = srialResponse[srialResponse.Count - 1].id;
                    // At 1000 or more entries, removes every id up to 499 above the lowest: with
                    // ids 1 to 1000, end is 500, so ids 1 to 500 go and 500 remain before the new
                    // entry is added.
                    if(srialResponse.Count >= 1000)
                    {
                        int first = srialResponse[0].id;
                        int end = first + 499;
                        srialResponse.RemoveAll(i => i.id <= end);
                    }
                }
                
                // An empty file leaves lastID at 0, so the first entry gets id 1.
                lastID++;

                srialResponse.Add(new Logs { id = lastID, origin= origin, date = DateTime.Now.ToString(), error = error, pila_llamada = pila_llamada, username = Utils.oUserControl?.username  });
                var resul = JsonConvert.SerializeObject(srialResponse);
                System.IO.File.WriteAllText(Application.StartupPath + "\\Logs.json", resul);

            }
        }

        public void load()
        {

            string val = Application.StartupPath + "\\Logs.json";
            if (System.IO.File.Exists(val))
            {
                var content = System.IO.File.ReadAllText(val);
                var CMasterR = JsonConvert.DeserializeObject<List<Logs>>(content);
                Log = new List<Logs>();
                Log = CMasterR.OrderBy(x => x.id).ToList();
            }
        }
    }
}
