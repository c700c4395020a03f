namespace Welririx.Core
{
    /// <summary>
    /// The weight of a Result entry, lightest first. Error and every heavier severity make a
    /// Result fail.
    /// </summary>
    public enum ResultSeverity
    {
        Information = 0,
        Error = 1,
        SevereError = 2,
        Critical = 3
    }
}
