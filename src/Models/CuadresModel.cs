/*
 * Plain data holder with three decimal amounts, ventas, premios and comision, plus a ProductModel.
 */
namespace Aplicativo.Models
{
    public class CuadresModel
    {
        public decimal ventas { get; set; }
        public decimal premios { get; set; }
        public decimal comision { get; set; }
        public ProductModel product { get; set; }
    }
}
