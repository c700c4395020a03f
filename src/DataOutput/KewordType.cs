namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// How a keyword is resolved: to an agency variable's value, to a business object's or an
    /// agency object's moniker and property, or through a derived keyword's rules.
    /// </summary>
    public enum KewordType
    {
        AGENCY_VARIABLE = 0,
        BO_MONIKER_PROPERTY = 1,
        AGENCY_MONIKER_PROPERTY = 2,
        DERIVED = 3
    }
}
