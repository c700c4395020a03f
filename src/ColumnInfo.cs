using System;
using Welririx.Core;
using Welririx.Core.DataOutput;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using System.Reflection;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// Describes one column of an import template.
    /// </summary>
    public class ColumnInfo
    {

        /// <summary>
        /// Every field starts from the NullDefault values, so a column that no template setting
        /// touches reports those defaults, not the language defaults.
        /// </summary>
        private string m_sColumnID          = NullDefault.StringDefault;
        private string m_sMoniker           = NullDefault.StringDefault;
        private string m_sProperty          = NullDefault.StringDefault;
        private bool   m_bIsRecordIdentifier= NullDefault.BoolDefault;
        private bool   m_bIsRequired        = NullDefault.BoolDefault;
        private bool   m_bIsComposite       = NullDefault.BoolDefault;
        private int    m_iStartPosition     = NullDefault.IntDefault;
        private int    m_iLength            = NullDefault.IntDefault;
        private ImportActor m_objTemplateActor = null;
        private bool   m_bSkip              = NullDefault.BoolDefault;
        private bool   m_bIsDefaultIdentifier = NullDefault.BoolDefault;
        private bool   m_bIsScopeIdentifier   = NullDefault.BoolDefault;
        /// <summary>
        /// Not initialised, so until a keyword is resolved this holds the enum's zero member.
        /// </summary>
        private KeywordDataType m_enDataType;
        private int    m_iScope               = NullDefault.IntDefault;
        private string m_sDataValue           = NullDefault.StringDefault;
        /// <summary>
        /// Left null unless the column's keyword is derived and at least one rule method was found;
        /// callers must null-check before walking it.
        /// </summary>
        private System.Collections.ArrayList m_arDKWRules;
        /// <summary>
        /// Runs in step with m_arDKWRules: entry i holds the argument array for the method at entry
        /// i of that list.
        /// </summary>
        private System.Collections.ArrayList m_arDKWRuleParams;
        private PropertyInfo m_piBOPropInfo;

        #region Properties

        public string ColumnID
        {
          get
          {
              return m_sColumnID;
          }
          set
          {
              m_sColumnID = value ;
          }
        }

        public string Moniker
        {
          get
          {
              return m_sMoniker;
          }
          set
          {
              m_sMoniker = value ;
          }
        }

        public string Property
        {
          get
          {
              return m_sProperty;
          }
          set
          {
              m_sProperty = value ;
          }
        }

        /// <summary>
        /// Value of the member set to TRUE indicates that the column is a Record Identifier.
        /// </summary>
        public bool IsRecordIdentifier
        {
          get
          {
              return m_bIsRecordIdentifier;
          }
          set
          {
              m_bIsRecordIdentifier = value ;
          }
        }

        /// <summary>
        /// Value of the member set to TRUE indicates that the column is required.
        /// </summary>
        public bool IsRequired
        {
          get
          {
              return m_bIsRequired;
          }
          set
          {
              m_bIsRequired = value ;
          }
        }

        /// <summary>
        /// Value of the member set to TRUE indicates that the column has to be concatenated with another column of same property for a reference.
        /// </summary>
        public bool IsComposite
        {
          get
          {
              return m_bIsComposite;
          }
          set
          {
              m_bIsComposite = value ;
          }
        }

        /// <summary>
        /// Value of the member has to be used for the above column position start index.
        /// </summary>
        public int StartPosition
        {
          get
          {
              return m_iStartPosition;
          }
          set
          {
              m_iStartPosition = value ;
          }
        }

        /// <summary>
        /// Value of the member has to be used for the above column length.
        /// </summary>
        public int Length
        {
          get
          {
              return m_iLength;
          }
          set
          {
              m_iLength = value ;
          }
        }

        /// <summary>
        /// The import template actor this column belongs to.
        /// </summary>
        public ImportActor ImportTemplateActor
        {
          get
          {
              return m_objTemplateActor;
          }
          set
          {
              m_objTemplateActor = value ;
          }
        }

        /// <summary>
        /// Value of the member set to TRUE indicates that the column is skipped.
        /// </summary>
        public bool Skip
        {
          get
          {
              return m_bSkip;
          }
          set
          {
              m_bSkip = value ;
          }
        }


        /// <summary>
        /// Value of the member has to be used for the above column default identifier.
        /// </summary>
        public bool IsDefaultIdentifier
        {
          get
          {
              return m_bIsDefaultIdentifier;
          }
          set
          {
              m_bIsDefaultIdentifier = value ;
          }
        }

        /// <summary>
        /// Value of the member has to be used for the above column data type.
        /// </summary>
        public KeywordDataType DataType
        {
          get
          {
              return m_enDataType;
          }
          set
          {
              m_enDataType = value ;
          }
        }

        /// <summary>
        /// Value of the member has to be used for the above column scope identifier.
        /// </summary>
        public bool IsScopeIdentifier
        {
          get
          {
              return m_bIsScopeIdentifier;
          }
          set
          {
              m_bIsScopeIdentifier = value ;
          }
        }

        /// <summary>
        /// Value of the member will represent the scope actually.
        /// The Scope will be determined based on the row type and row number.
        /// For Header rows this will be 0, For data rows this will be row number.
        /// For footer rows this will have the data row number.
        /// </summary>
        public int Scope
        {
          get
          {
              return m_iScope;
          }
          set
          {
              m_iScope = value ;
          }
        }

        /// <summary>
        /// Value of the member holds the data value of the above column.
        /// </summary>
        public string DataValue
        {
          get
          {
              return m_sDataValue;
          }
          set
          {
              m_sDataValue = value ;
          }
        }

        /// <summary>
        /// Represents the derived keyword rules for this column.
        /// </summary>
        public System.Collections.ArrayList DKWRules
        {
          // Each entry is a two-item ArrayList: the MethodInfo first, then the object it is
          // invoked on.
          get
          {
              return m_arDKWRules;
          }
          set
          {
              m_arDKWRules = value ;
          }
        }

        /// <summary>
        /// Each entry is the object[] argument array for the rule at the same index in DKWRules.
        /// </summary>
        public System.Collections.ArrayList DKWRuleParams
        {
          get
          {
              return m_arDKWRuleParams;
          }
          set
          {
              m_arDKWRuleParams = value ;
          }
        }

        /// <summary>
        /// Resolved reflection handle for Property on the business object named by Moniker.
        /// </summary>
        public PropertyInfo BOPropertyInfo
        {
          get
          {
              return m_piBOPropInfo;
          }
          set
          {
              m_piBOPropInfo = value ;
          }
        }

        #endregion

        /// <summary>
        /// Returns the Column Info as string.
        /// This function is used mainly for logging purpose.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            string sTostring = NullDefault.StringDefault;

            // The column ID always leads, so log lines can be matched back to their template
            // column.
            sTostring = m_sColumnID;  // "LVV_OVERDUE_FEE.KW_BILL_ID";

            if(this.Skip)
                sTostring += "|SKIP COLUMN";
            else
            {
                sTostring += "|" + m_iScope;
                sTostring += "|" + m_sMoniker + "." + m_sProperty;
                // Default identifier takes precedence over scope identifier when both are set.
                sTostring += "|" + (m_bIsDefaultIdentifier ? "Def" : (m_bIsScopeIdentifier ? "Scope" : ""));
                // A scope identifier is shown as required even when IsRequired itself is false.
                sTostring += "|" + (m_bIsScopeIdentifier ? "Req" : (m_bIsRequired ? "Req" : ""));
                sTostring += "|" + (m_bIsComposite ? "Comp" : "");

                sTostring += "|S" + m_iStartPosition + "|L" + m_iLength;

                sTostring += "|D" + m_sDataValue;
            }

            return sTostring;
        }

        /// <summary>
        /// Returns the Column ID without its row prefix.
        /// </summary>
        /// <returns>string</returns>
        public string GetColumnIDWitoutRowPrefix()
        {
            string sColumnIDWithoutRowPrefix;

            try 
            {
                // The ID is expected as "row prefix-column id"; an ID with no '-' makes index 1
                // out of range and the exception reaches the caller.
                string [] sSplitColumnId = this.ColumnID.Split('-');
                // Only the second part is kept, so a third hyphen-separated part is dropped.
                sColumnIDWithoutRowPrefix = sSplitColumnId[1];
            }
            catch(Exception)
            {
                throw;
            }

            return sColumnIDWithoutRowPrefix;
        }

        #region Keyword Support

        /// <summary>
        /// The raw keyword tag as given in the template, before it is resolved to Moniker and
        /// Property.
        /// </summary>
        private string m_sKeyword   = NullDefault.StringDefault;
        public string  Keyword       
        {
            get
            {
                return m_sKeyword;
            }
            set
            {
                m_sKeyword = value;
            }
        }
        #endregion
    }
}
