/*
 * Minimal data holder pairing an int id with a name string.
 */
namespace Aplicativo.Models
{
    public class ProductModel
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
