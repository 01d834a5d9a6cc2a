/*
 * Holds three untyped JObject sections named ANIMALES, TRIPLES and TERMINALES.
 */
using Newtonsoft.Json.Linq;

namespace Aplicativo.Models
{
    public class NewRepetirModel
    {
        public JObject ANIMALES { get; set; }
        public JObject TRIPLES { get; set; }
        public JObject TERMINALES { get; set; }
    }
}
