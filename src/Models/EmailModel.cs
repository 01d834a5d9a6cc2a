/*
 * Data holder with two string lists named valid and invalid.
 */
using System.Collections.Generic;

namespace Aplicativo.Models
{
    public class EmailModel
    {
        public List<string> valid { get; set; }
        public List<string> invalid { get; set; }
    }
}
