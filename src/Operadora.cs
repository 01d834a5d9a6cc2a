/*
 * Wraps the sorteos list of _lottery entries that Sorteo returns.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class Operadora
    {
        public List<_lottery> sorteos { get; set; }
    }
}
