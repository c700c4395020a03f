/*
 * Looks up a keyword's entry by its name in the XML keyword file and keeps the entry's type, data
 * type, details key, moniker, property and value. The getters then hand these back, so LoadByID
 * has to run first. Before that, the fields hold their defaults. FindKeywordFileEntry is shared
 * with DerivedKeyword and parses the file again on every call.
 */
using System;
using System.Xml;
using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// A keyword's entry in the keyword file that ServerApplication.KeywordFilePath names, for
    /// example
    /// &lt;_KEYWORD _NAME="KW_ORDER_NO" _TYPE="BO_MONIKER_PROPERTY" _DATATYPE="Integer" _MONIKER="Sample.Order" _PROPERTY="Number"/&gt;.
    /// </summary>
    public class KeywordSetup : Component, IKeywordSetup
    {
        private string m_sName = NullDefault.StringDefault;
        private KeywordDataType m_enDataType = KeywordDataType.NULL;
        /// <summary>
        /// Has no initializer, so until a load it is 0, which is AGENCY_VARIABLE.
        /// </summary>
        private KewordType m_enType;
        private int m_iDetailsKey = NullDefault.IntDefault;
        private string m_sMoniker = NullDefault.StringDefault;
        private string m_sProperty = NullDefault.StringDefault;
        private string m_sValue = NullDefault.StringDefault;

        public string Name
        {
            get
            {
                return this.m_sName;
            }
            set
            {
                this.m_sName = value;
            }
        }

        public KeywordDataType DataType
        {
            get
            {
                return this.m_enDataType;
            }
        }

        public KewordType Type
        {
            get
            {
                return this.m_enType;
            }
        }

        public int DetailsKey
        {
            get
            {
                return this.m_iDetailsKey;
            }
        }

        /// <summary>
        /// Loads the entry of this Name; no data found when the file has none.
        /// </summary>
        public Result LoadByID()
        {
            Result objResult = Result.Success;
            try
            {
                // The name must match exactly, and when names repeat, the first entry in the file
                // wins.
                XmlElement xeKeyword = FindKeywordFileEntry("/_KEYWORDS/_KEYWORD", "_NAME", this.m_sName);
                if (xeKeyword == null)
                {
                    // A missing entry is not an error: IsSuccess stays true, IsNoDataFound is set
                    // and the fields keep their values.
                    objResult += Result.NoDataFound;
                }
                else
                {
                    // Case is ignored, so derived parses as DERIVED. A missing or unknown _TYPE
                    // throws, which ends in the code 600 error below.
                    this.m_enType = (KewordType)Enum.Parse(typeof(KewordType), xeKeyword.GetAttribute("_TYPE"), true);
                    // _DATATYPE is optional; without it the data type keeps its earlier value.
                    if (xeKeyword.GetAttribute("_DATATYPE").Length > 0)
                        this.m_enDataType = (KeywordDataType)Enum.Parse(typeof(KeywordDataType), xeKeyword.GetAttribute("_DATATYPE"), true);
                    // _DETAILSKEY 007 gives 7, and a missing or non-numeric value gives 0.
                    this.m_iDetailsKey = Converter.CastToInt(xeKeyword.GetAttribute("_DETAILSKEY"));
                    this.m_sMoniker = xeKeyword.GetAttribute("_MONIKER");
                    this.m_sProperty = xeKeyword.GetAttribute("_PROPERTY");
                    this.m_sValue = xeKeyword.GetAttribute("_VALUE");
                }
            }
            catch (Exception exp)
            {
                // Fields assigned before the failing step, such as the type, keep their new
                // values.
                objResult += new Result(this, 600, ResultSeverity.Error, "Exception in LoadByID() for keyword " + this.m_sName + ". " + exp.Message, exp);
            }
            return objResult;
        }

        public Result GetBOMonikerProperty(ref string p_sMoniker, ref string p_sProperty)
        {
            // This getter and GetAgencyMonikerProperty read the same two fields; the entry's _TYPE
            // tells which kind of object the moniker names.
            p_sMoniker = this.m_sMoniker;
            p_sProperty = this.m_sProperty;
            return Result.Success;
        }

        public Result GetAgencyMonikerProperty(ref string p_sMoniker, ref string p_sProperty)
        {
            p_sMoniker = this.m_sMoniker;
            p_sProperty = this.m_sProperty;
            return Result.Success;
        }

        /// <summary>
        /// Gives the value that an agency variable's entry holds in _VALUE.
        /// </summary>
        public Result GetAgencyVariableKeywordValue(ref string p_sValue)
        {
            p_sValue = this.m_sValue;
            return Result.Success;
        }

        /// <summary>
        /// Loads the keyword file and gives the first element on that path whose attribute has
        /// that value, or null. A missing file throws.
        /// </summary>
        internal static XmlElement FindKeywordFileEntry(string p_sPath, string p_sAttribute, string p_sValue)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A missing or unreadable file throws here; LoadByID and DerivedKeyword.LoadByKey
            // catch it and turn it into an error Result.
            xmlDoc.Load(ServerApplication.KeywordFilePath);
            foreach (XmlElement xeEntry in xmlDoc.SelectNodes(p_sPath))
            {
                // The comparison is ordinal and case-sensitive, and elements are checked in
                // document order.
                if (xeEntry.GetAttribute(p_sAttribute) == p_sValue)
                    return xeEntry;
            }
            // Callers turn null into NoDataFound.
            return null;
        }
    }
}
