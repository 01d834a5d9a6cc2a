/*
 * Describes a currency by id, name and siglas, with quota_min and quota_max limits stored as
 * doubles.
 */
namespace Aplicativo
{
    public class Moneda
    {
        public int id { get; set; }
        public string name { get; set; }
        public string siglas { get; set; }
        public double quota_min { get; set; }
        public double quota_max { get; set; }
    }
}
