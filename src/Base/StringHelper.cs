/*
 * Exposes string.IsNullOrEmpty as a static helper on StringHelper.
 */
namespace CommonUnit.Base
{
    public class StringHelper
    {
        public static bool IsNullOrEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }
    }
}
