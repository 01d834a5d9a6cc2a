/*
 * Internal interface with one parameterless CerrarForm method for implementers in this assembly.
 */
namespace Aplicativo
{
    internal interface ICambiarForm
    {
        void CerrarForm();
    }
}
