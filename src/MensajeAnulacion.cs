/*
 * Holds the message text that GetMessageAnull reads back after a void.
 */
namespace Aplicativo
{
    public class MensajeAnulacion
    {
        public string message { get; set; }
    }
}
