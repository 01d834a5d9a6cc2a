/*
 * Declares Taquilla as a public class with no members.
 */
namespace Aplicativo.Code
{
    public class Taquilla
    {
    }
}
