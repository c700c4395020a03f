namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// The generic rule component that derived keyword rules may name.
    /// </summary>
    public interface IKeywordRule
    {
    }
}
