using System;

namespace Welririx.Core.Business
{
    /// <summary>
    /// The values that stand for "not set" in business objects.
    /// </summary>
    public static class NullDefault
    {
        public const string StringDefault = "";
        public const bool BoolDefault = false;
        public const int IntDefault = 0;
        public static readonly DateTime DateTimeDefault = DateTime.MinValue;
        public const double DoubleDefault = 0;
        public const decimal DecimalDefault = 0;
    }
}
