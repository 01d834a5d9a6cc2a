/*
 * Pairs one Ticket with its plays; the tests get a null ticket when a sale is refused.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class Tickets
    {
        public Ticket ticket { get; set; }
        public List<TicketDescompuestoModel> jugadas { get; set; }
    }
}
