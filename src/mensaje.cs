/*
 * Holds one message string, the same shape as MensajeAnulacion.
 */
namespace Aplicativo
{
    public class mensaje
    {
        public string message { get; set; }
    }
}
