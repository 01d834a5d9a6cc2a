/*
 * Contract handing a TicketDescompuestoModel list, an int flag and a string to
 * AddJugadaTableroAnular.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo.Interfaz
{
    public interface IFormAnular
    {
        void AddJugadaTableroAnular(List<TicketDescompuestoModel> _ListaJugadasCopy, int flag, string strImprime);
    }
}
