/*
 * One notification record: two int ids, title and body strings, and a saw flag.
 */
namespace Aplicativo.Models
{
    public class Notificaciones
    {
        public int id { get; set; }
        public int inbox_id { get; set; }
        public string title { get; set; }
        public string body { get; set; }
        public bool saw { get; set; }
    }
}
