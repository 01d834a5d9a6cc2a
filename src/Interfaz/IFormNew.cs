/*
 * Contract handing a TicketDescompuestoModel list and a string list to ChangeJugada.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo.Interfaz
{
    public interface IFormNew
    {
        void ChangeJugada(List<TicketDescompuestoModel> _ListaJugadasCopy, List<string> _ListaSorteosCopy);
    }
}
