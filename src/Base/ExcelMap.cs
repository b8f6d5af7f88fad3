/*
 * Declares two attributes: an empty marker, and one that stores a Describe string given at
 * construction.
 */
using System;
using System.Web;


namespace CommonUnit.Base
{
    public class NoExcelMap : Attribute
    {

    }
    public class ExcelColumnName : Attribute
    {

        public ExcelColumnName(string Describe)
        {
            this.Describe = Describe;
        }
        public string Describe { get; set; }
    }

}
