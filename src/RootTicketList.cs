/*
 * Carries a Ticket list with since and until text; the empty constructor leaves all three null.
 */
using System;
using System.Collections.Generic;
namespace Aplicativo
{
    public class RootTicketList
    {
        public List<Ticket> tickets { get; set; }
        public String since { get; set; }
        public String until { get; set; }
        public RootTicketList()
        {
        }
    }
}
