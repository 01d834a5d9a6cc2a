/*
 * Flat record carried in lists by the three form interfaces: int id and sorteo_id, a double
 * amount, and strings name, number, type, lotery, lotery_hour and sorteo.
 */
namespace Aplicativo.Models
{
    public class TicketDescompuestoModel
    {
        public int id { get; set; }
        public double amount { get; set; }
        public string name { get; set; }
        public string number { get; set; }
        public string type { get; set; }
        public string lotery { get; set; }
        public string lotery_hour { get; set; }
        public string sorteo { get; set; }
        public int sorteo_id { get; set; }
    }
}
