/*
 * Contract handing a TicketDescompuestoModel list to its single AddJugadaTablero method.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo.Interfaz
{
    public interface IFormTablero
    {
        void AddJugadaTablero(List<TicketDescompuestoModel> _ListaJugadasCopy);
    }
}
