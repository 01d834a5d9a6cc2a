/*
 * Holds one ticket's id, serial, amount and status, with its date kept as a string.
 */
namespace Aplicativo
{
    public class Ticket
    {
        public int id { get; set; }
        public string serial { get; set; }
        public string date { get; set; }
        public double amount { get; set; }
        public string status { get; set; }
    }
}
