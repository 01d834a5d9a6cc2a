/*
 * Holds the logged-in seller as a flat record: token type, expiry and value as separate strings,
 * one Moneda, and the server time as text. It is a class of its own, not the Windows Forms control
 * of the same name.
 */
namespace Aplicativo
{
    public class UserControl
    {
        public string username { get; set; }
        public string name { get; set; }
        public string message { get; set; }
        public bool enable { get; set; }
        public string token_type { get; set; }
        public string token_expire { get; set; }
        public string token { get; set; }
        public string version { get; set; }
        public Moneda moneda { get; set; }
        public string serverTime { get; set; }
    }
}
