namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// A keyword's entry in the keyword file, loaded by its name.
    /// </summary>
    public interface IKeywordSetup
    {
        string Name { get; set; }
        Result LoadByID();
        KeywordDataType DataType { get; }
        KewordType Type { get; }
        /// <summary>
        /// The key of a derived keyword's definition.
        /// </summary>
        int DetailsKey { get; }
        Result GetBOMonikerProperty(ref string p_sMoniker, ref string p_sProperty);
        Result GetAgencyMonikerProperty(ref string p_sMoniker, ref string p_sProperty);
        Result GetAgencyVariableKeywordValue(ref string p_sValue);
    }
}
