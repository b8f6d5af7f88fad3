/*
 * Orders numeric strings from largest to smallest by negating the difference of their parsed
 * values.
 */
using System.Collections.Generic;

namespace CommonUnit.Base
{
    public class StringDescComparer : Comparer<string>
    {
        public override int Compare(string x, string y)
        {
            return ((int.Parse(x) - int.Parse( y)) * -1);
        }
    }

}
