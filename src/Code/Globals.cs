/*
 * Holds one process-wide Taquilla instance in a static field.
 */
namespace Aplicativo.Code
{
    public static class Globals
    {
        public static Taquilla taq;
    }
}
