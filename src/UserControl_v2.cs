/*
 * Models a login reply with nested parts: the token split into type, expire and token under
 * _token, the version under _version and then _desktop, and a list of available currencies in
 * place of the single Moneda of the flat UserControl.
 */
using System.Collections.Generic;

namespace Aplicativo
{
    public class UserControl_v2
    {
        public string username { get; set; }
        public string name { get; set; }
        public string message { get; set; }
        public bool enable { get; set; }
        public _token token { get; set; }
        public _version version { get; set; }
        public List<Moneda> available_currencies { get; set; }
        public string serverTime { get; set; }
    }
    public class _token
    {
        public string type { get; set; }
        public string expire { get; set; }
        public string token { get; set; }
    }
    public class _version
    {
        public _desktop desktop { get; set; }
    }
    public class _desktop
    {
        public string version { get; set; }
    }
}
