using Welririx.Core.Business;

namespace Welririx.Core.ImportEngine
{
    /// <summary>
    /// A record of the data file that could not be imported, with the reason.
    /// </summary>
    public class ImportErrorRecord
    {
        private string m_sRecordString = NullDefault.StringDefault;
        private string m_sErrorDescription = NullDefault.StringDefault;
        private bool m_bIsProcessed = NullDefault.BoolDefault;
        private string m_sRecordIdentifierValue = NullDefault.StringDefault;
        private string m_sDefaultBOValue = NullDefault.StringDefault;

        /// <summary>
        /// The record's lines as they stood in the data file.
        /// </summary>
        public string RecordString
        {
            get
            {
                return this.m_sRecordString;
            }
            set
            {
                this.m_sRecordString = value;
            }
        }

        /// <summary>
        /// The messages of the failure, one a line.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return this.m_sErrorDescription;
            }
            set
            {
                this.m_sErrorDescription = value;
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
        /// The record identifier properties and values, as "PropA;PropB=valA;valB".
        /// </summary>
        public string RecordIdentifierValue
        {
            get
            {
                return this.m_sRecordIdentifierValue;
            }
            set
            {
                this.m_sRecordIdentifierValue = value;
            }
        }

        /// <summary>
        /// The value of the record's default identifier column.
        /// </summary>
        public string DefaultBOValue
        {
            get
            {
                return this.m_sDefaultBOValue;
            }
            set
            {
                this.m_sDefaultBOValue = value;
            }
        }
    }
}
