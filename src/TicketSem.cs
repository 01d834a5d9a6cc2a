/*
 * Holds a form-sale reply; the tests read error "0" on success and "1" on refusal.
 */
namespace Aplicativo
{
    public class TicketSem
    {
        public string error { get; set; }
        public string serial { get; set; }
    }
}
