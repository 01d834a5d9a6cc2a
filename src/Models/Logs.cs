/*
 * One log record: an int id, which LogsModel numbers and sorts by, plus strings date, origin,
 * error, pila_llamada and username.
 */
namespace Aplicativo.Models
{
    public class Logs
    {
        public int id { get; set; }
        public string date { get; set; }
        public string origin { get; set; }
        public string error { get; set; }
        public string pila_llamada { get; set; }
        public string username { get; set; }
    }
}
