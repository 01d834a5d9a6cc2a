/*
 * Wraps a single Ventas object, which stays null until assigned.
 */
namespace Aplicativo
{
    public class RootVentas
    {
        public Ventas ventas { get; set; }
        public RootVentas()
        {
        }
    }
}
