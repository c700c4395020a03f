using System;

namespace Welririx.Core
{
    /// <summary>
    /// Lenient conversions that give a default value instead of throwing.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// The value as an int; null, empty text or text that is no whole number gives 0, and
        /// "007" gives 7.
        /// </summary>
        public static int CastToInt(object p_objValue)
        {
            int iValue;
            int.TryParse(CastToString(p_objValue).Trim(), out iValue);
            return iValue;
        }

        /// <summary>
        /// The value as text; null gives "".
        /// </summary>
        public static string CastToString(object p_objValue)
        {
            return Convert.ToString(p_objValue) ?? "";
        }

        /// <summary>
        /// The messages of the result's entries, one a line.
        /// </summary>
        public static string ResultToString(Result p_objResult)
        {
            return string.Join(Environment.NewLine, p_objResult.Messages);
        }
    }
}
