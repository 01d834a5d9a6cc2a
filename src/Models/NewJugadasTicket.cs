/*
 * Data holder with two strings, _sorteo and _jugadas, nothing more.
 */
namespace Aplicativo.Models
{
    public class NewJugadasTicket
    {
        public string _sorteo { get; set; }
        public string _jugadas { get; set; }
    }
}
