/*
 * Holds a pre-validation reply: the valid and invalid plays as separate lists, plus
 * tiempo_ejecucion as a double.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class RootValidarJugada
    {
        public double tiempo_ejecucion { get; set; }
        public List<TicketDescompuestoModel> valid { get; set; }
        public List<TicketDescompuestoModel> invalid { get; set; }
    }
}
