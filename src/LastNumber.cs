/*
 * Carries one integer number, which the tests compare with the newest ticket's id.
 */
namespace Aplicativo
{
    public class LastNumber
    {
        public int number { get; set; }
    }
}
