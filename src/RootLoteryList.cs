/*
 * Wraps a loterias list of TicketDescompuestoModel entries.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class RootLoteryList
    {
        public List<TicketDescompuestoModel> loterias { get; set; }
    }
}
