/*
 * Maps each string key to a decimal sales amount.
 */
using System.Collections.Generic;

namespace Aplicativo
{
    public class VentasPorSorteo
    {
        public Dictionary<string, decimal> ventas { get; set; }
    }
}
