/*
 * Wraps the jugadas list holding one ticket's plays.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class TicketDetails
    {
        public List<TicketDescompuestoModel> jugadas { get; set; }
    }
}
