using System;
using System.Collections;
using System.Xml;
using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// A derived keyword's definition in the keyword file: a _DERIVEDKEYWORD element whose _KEY is
    /// the DetailsKey of a DERIVED keyword, holding its _RULE elements in the order they run.
    /// </summary>
    public class DerivedKeyword : Component, IDerivedKeyword
    {
        private int m_iDerivedKeywordKey = NullDefault.IntDefault;
        private XmlElement m_xeDefinition = null;
        private ArrayList m_alDerivedKeywordRules = new ArrayList();

        public int DerivedKeywordKey
        {
            get
            {
                return this.m_iDerivedKeywordKey;
            }
            set
            {
                this.m_iDerivedKeywordKey = value;
            }
        }

        public ArrayList DerivedKeywordRules
        {
            get
            {
                return this.m_alDerivedKeywordRules;
            }
        }

        /// <summary>
        /// Loads the definition of this key; no data found when the file has none.
        /// </summary>
        public Result LoadByKey()
        {
            Result objResult = Result.Success;
            try
            {
                this.m_xeDefinition = KeywordSetup.FindKeywordFileEntry("/_KEYWORDS/_DERIVEDKEYWORD", "_KEY", this.m_iDerivedKeywordKey.ToString());
                if (this.m_xeDefinition == null)
                    objResult += Result.NoDataFound;
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 601, ResultSeverity.Error, "Exception in LoadByKey() for derived keyword " + this.m_iDerivedKeywordKey + ". " + exp.Message, exp);
            }
            return objResult;
        }

        /// <summary>
        /// Loads the rules of the loaded definition in the order they are written.
        /// </summary>
        public Result LoadRulesInExecutionOrder()
        {
            this.m_alDerivedKeywordRules.Clear();
            foreach (XmlElement xeRule in this.m_xeDefinition.SelectNodes("_RULE"))
            {
                this.m_alDerivedKeywordRules.Add(new DerivedKeywordRule(xeRule));
            }
            return Result.Success;
        }
    }
}
