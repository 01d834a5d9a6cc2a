/*
 * Holds state shared by a session's calls: the EndPoint scheme, the solicitud flag, attempt
 * counters, and the logged-in user. It also appends lines to Tiempos.txt and Log.txt in the
 * application's start folder.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Aplicativo.Code
{
    public class Utils
    {
        public string EndPoint { get; set; } = "https:";
        public bool solicitud { get; set; }
        public int intentos { get; set; }
        public int MaxIntentos { get; set; } = 3;
        /// <summary>
        /// This resolves to Aplicativo.UserControl from the enclosing namespace, not the Windows
        /// Forms control.
        /// </summary>
        public UserControl oUserControl { get; set; }

        public void EscribirTiempos(string linea)
        {
            File.AppendAllText(Application.StartupPath + "\\Tiempos.txt", linea + Environment.NewLine);
        }

        public void EscribirLog(string linea)
        {
            File.AppendAllText(Application.StartupPath + "\\Log.txt", linea + Environment.NewLine);
        }
    }
}
