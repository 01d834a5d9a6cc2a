/*
 * Contract with one method, RecibirNumero, that takes a Tickets object.
 */
using Aplicativo.Models;

namespace Aplicativo.Interfaz
{
    public interface IForm
    {
        void RecibirNumero(Tickets rootTicket);
    }
}
