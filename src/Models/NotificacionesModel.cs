/*
 * Groups a pending flag with a list of Notificaciones records.
 */
using System.Collections.Generic;

namespace Aplicativo.Models
{
    public class NotificacionesModel
    {
        public bool pending { get; set; }
        public List<Notificaciones> notifications { get; set; }
    }
}
