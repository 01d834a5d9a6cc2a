/*
 * Same three section names as NewRepetirModel, but each is a typed list of _Jugadas entries
 * holding number, type and name strings.
 */
using System.Collections.Generic;

namespace Aplicativo.Models
{
    public class RepetirTicketModel
    {
        public List<_Jugadas> ANIMALES { get; set; }
        public List<_Jugadas> TRIPLES { get; set; }
        public List<_Jugadas> TERMINALES { get; set; }
    }
    public class _Jugadas
    {
        public string number { get; set; }
        public string type { get; set; }
        public string name { get; set; }
    }
}
