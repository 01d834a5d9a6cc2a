/*
 * Wraps the animalitos list of _Jugadas entries that Animalito returns.
 */
using Aplicativo.Models;
using System.Collections.Generic;

namespace Aplicativo
{
    public class ListAnimalito
    {
        public List<_Jugadas> animalitos { get; set; }
    }
}
