/*
 * Result record nesting three small id-and-name classes, _lottery (which also carries a type
 * string), _product and _brand, alongside a result string; _product has the same shape as
 * ProductModel but is a separate type.
 */
namespace Aplicativo.Models
{
    public class ResultListModel
    {
        public _lottery lottery { get; set; }
        public _product product { get; set; }
        public _brand brand { get; set; }
        public string result { get; set; }
    }
    public class _lottery
    {
        public int id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }
    public class _product
    {
        public int id { get; set; }
        public string name { get; set; }
    }
    public class _brand
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
