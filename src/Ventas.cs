/*
 * Holds decimal totals for sales, prizes and commission.
 */
namespace Aplicativo
{
    public class Ventas
    {
        public decimal ventas { get; set; }
        public decimal premios { get; set; }
        public decimal comision { get; set; }
    }
}
