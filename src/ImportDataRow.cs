/*
 * Holds one line of import data with its start tag, row type and processed flag, along with a list
 * type that finds rows by start tag. Lookups scan in insertion order and take the first row whose
 * StartTag equals the tag. GetRowStringByTag returns a new blank row rather than null when no row
 * matches.
 */
using System;
using System.Collections;
using Welririx.Core.Business;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// Summary description for ImportDataRow.
    /// </summary>
    public class ImportDataRow : ImportBase
    {
        private int m_sStartPosition = NullDefault.IntDefault;
        private int m_sStartLength = NullDefault.IntDefault;
        private string m_sStartTag = NullDefault.StringDefault;
        private string m_sRowString = NullDefault.StringDefault;
        private ImportRowType m_enType;
        private bool m_bIsProcessed = NullDefault.BoolDefault;
        public int StartLength
        {
            get
            {
                return this.m_sStartLength;
            }
            set
            {
                this.m_sStartLength = value;
            }
        }
        public int StartPosition
        {
            get
            {
                return this.m_sStartPosition;
            }
            set
            {
                this.m_sStartPosition = value;
            }
        }
        public string StartTag
        {
            get
            {
                return this.m_sStartTag;
            }
            set
            {
                this.m_sStartTag = value;
            }
        }
        public string DataString
        {
            get
            {
                return this.m_sRowString;
            }
            set
            {
                this.m_sRowString = value;
            }
        }
        public ImportRowType Type
        {
            get
            {
                return this.m_enType;
            }
            set
            {
                this.m_enType = value;
            }
        }
        public bool IsProcessed
        {
            get
            {
                return this.m_bIsProcessed;
            }
            set
            {
                this.m_bIsProcessed = value;
            }
        }
        /// <summary>
        /// Builds StartTag|TypeName|IsProcessed#DataString. Example: tag H, a row type whose name
        /// is Header, not processed, and data abc give H|Header|False#abc. A row type value with no
        /// defined name adds nothing between its separators.
        /// </summary>
        public override string ToString()
        {
            string strValue;
            string sep = "|";

            strValue = "";
            strValue = strValue + this.m_sStartTag;
            strValue = strValue + sep + Enum.GetName(typeof(ImportRowType), this.m_enType);
            strValue = strValue + sep + this.IsProcessed;
            strValue = strValue + "#";
            strValue = strValue + this.m_sRowString;

            return strValue;
        }
    }
    /// <summary>
    /// Summary description for ImportDataRows.
    /// </summary>
    public class ImportDataRowCollection : CollectionBase
    {
        public ImportDataRow this[int Index]
        {
            get
            {
                return (ImportDataRow)List[Index];
            }
        }
        public void Add(ImportDataRow p_objImportDataRow)
        {
            List.Add(p_objImportDataRow);
        }
        /// <summary>
        /// Compares with ordinal string equality, so tags that differ in case or surrounding spaces
        /// do not match.
        /// </summary>
        public bool Exists(string p_sRowStartTag)
        {
            bool blnExists = false;
            try
            {
                foreach (ImportDataRow objDataRow in this)
                {
                    if (p_sRowStartTag == objDataRow.StartTag)
                    {
                        blnExists = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return blnExists;
        }
        /// <summary>
        /// A miss gives a fresh ImportDataRow whose fields hold their NullDefault values. Callers
        /// must check StartTag or call Exists first, rather than test for null.
        /// </summary>
        public ImportDataRow GetRowStringByTag(string p_sRowStartTag)
        {
            ImportDataRow objDataRowItem = new ImportDataRow();
            try
            {
                foreach (ImportDataRow objDataRow in this)
                {
                    if (p_sRowStartTag == objDataRow.StartTag)
                    {
                        objDataRowItem = objDataRow;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return objDataRowItem;
        }
    }
}
