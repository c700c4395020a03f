using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// One _RULE of a derived keyword: _INVOKEMONIKER and _METHOD, with its _PARAMETER elements,
    /// each a _TYPE (a full type name such as System.String) and a _VALUE, in the order the
    /// method takes them.
    /// </summary>
    public class DerivedKeywordRule : IDerivedKeywordRule
    {
        private XmlElement m_xeRule;
        private ArrayList m_alParameters = new ArrayList();

        public DerivedKeywordRule(XmlElement p_xeRule)
        {
            this.m_xeRule = p_xeRule;
        }

        public string InvokeMoniker
        {
            get
            {
                return this.m_xeRule.GetAttribute("_INVOKEMONIKER");
            }
        }

        public string Method
        {
            get
            {
                return this.m_xeRule.GetAttribute("_METHOD");
            }
        }

        public int ParameterCount
        {
            get
            {
                return this.m_alParameters.Count;
            }
        }

        public Result LoadParametersInOrder()
        {
            this.m_alParameters.Clear();
            foreach (XmlElement xeParameter in this.m_xeRule.SelectNodes("_PARAMETER"))
            {
                this.m_alParameters.Add(xeParameter);
            }
            return Result.Success;
        }

        /// <summary>
        /// Gives each parameter's type and its value converted to that type; a value that names a
        /// keyword (KW_...) stays text, to be resolved by the caller.
        /// </summary>
        public Result GetTypeAndValueOfParameters(ref Type[] p_arrTypes, ref object[] p_arrValues)
        {
            Result objResult = Result.Success;
            try
            {
                for (int i = 0; i < this.m_alParameters.Count; i++)
                {
                    XmlElement xeParameter = (XmlElement)this.m_alParameters[i];
                    string sValue = xeParameter.GetAttribute("_VALUE");
                    p_arrTypes[i] = Type.GetType(xeParameter.GetAttribute("_TYPE"), true);
                    if (sValue.StartsWith("KW_"))
                        p_arrValues[i] = sValue;
                    else
                        p_arrValues[i] = Convert.ChangeType(sValue, p_arrTypes[i], CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exp)
            {
                objResult += new Result(this, 602, ResultSeverity.Error, "Exception in GetTypeAndValueOfParameters() for method " + this.Method + ". " + exp.Message, exp);
            }
            return objResult;
        }
    }
}
