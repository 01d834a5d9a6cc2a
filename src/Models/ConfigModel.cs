/*
 * Keeps application settings in config.json in the startup folder, serialized with Newtonsoft.Json
 * from this object's public properties. Constructing an instance writes the current defaults to
 * that file only if it is missing, save overwrites it with the current values, and load copies the
 * stored values back onto this instance. DOMINIO is the exception: load resets it to its built-in
 * default instead of taking the stored one.
 */
using System.Windows.Forms;

namespace Aplicativo.Models
{
    public class ConfigModel
    {
        
        public int NRO_MARGENIZQ { get; set; }
        public int NRO_SALTOSINI { get; set; }
        public int NRO_SALTOSFIN { get; set; }
        public string DOMINIO { get; set; } = "lottery-server.example";
        public string USUARIO { get; set; } = "";
        public string MARGENIZQ { get; set; } = "";
        public string SALTOSINI { get; set; } = "";
        public string SALTOSFIN { get; set; } = "";

        public ConfigModel()
        {
            if (!System.IO.File.Exists(Application.StartupPath + "\\config.json"))
            {
                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(this);
                System.IO.File.WriteAllText(Application.StartupPath + "\\config.json", jsonData);
            }
        }

        public void save()
        {
            string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            System.IO.File.WriteAllText(Application.StartupPath + "\\config.json", jsonData);
        }
        public void load()
        {

            string val = Application.StartupPath + "\\config.json";
            if (System.IO.File.Exists(val))
            {
                var content = System.IO.File.ReadAllText(val);
                // Deserializing runs this class's constructor again; the file exists by now, so
                // that constructor writes nothing.
                var CMasterR = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigModel>(content);
                DOMINIO = "lottery-server.example";
                MARGENIZQ = CMasterR.MARGENIZQ;
                SALTOSINI = CMasterR.SALTOSINI;
                SALTOSFIN = CMasterR.SALTOSFIN;
                USUARIO = CMasterR.USUARIO;
                NRO_MARGENIZQ = CMasterR.NRO_MARGENIZQ;
                NRO_SALTOSINI = CMasterR.NRO_SALTOSINI;
                NRO_SALTOSFIN = CMasterR.NRO_SALTOSFIN;
            }
        }
    }
}
