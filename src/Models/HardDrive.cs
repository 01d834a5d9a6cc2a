/*
 * Mutable data holder for three strings, Model, Type and SerialNo, each a property over its own
 * private field with no validation.
 */
using System;

namespace Aplicativo.Models
{
    public class HardDrive
    {
        private string model;
        public string Model
        {
            get { return model; }
            set { model = value; }
        }
        private string type;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        private string serialNo;

        public string SerialNo
        {
            get { return serialNo; }
            set { serialNo = value; }
        }


    }
}
