namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// The data type a keyword's entry declares.
    /// </summary>
    public enum KeywordDataType
    {
        NULL = 0,
        Integer = 1,
        Long = 2,
        Lookup = 3,
        LookupString = 4
    }
}
