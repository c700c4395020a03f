using System;
using Welririx.Core.Business;

namespace Sample
{
    /// <summary>
    /// An order: one header record of the sample data file.
    /// </summary>
    public class Order : Component
    {
        private int m_iNumber;
        private string m_sCustomer = "";
        private DateTime m_dtOrderDate;
        private ComponentCollection m_objLines;

        public int Number
        {
            get { return this.m_iNumber; }
            set { this.m_iNumber = value; }
        }

        public string Customer
        {
            get { return this.m_sCustomer; }
            set { this.m_sCustomer = value; }
        }

        public DateTime OrderDate
        {
            get { return this.m_dtOrderDate; }
            set { this.m_dtOrderDate = value; }
        }

        /// <summary>
        /// The order's lines, one for each detail record.
        /// </summary>
        public ComponentCollection Lines
        {
            get { return this.m_objLines; }
            set { this.m_objLines = value; }
        }
    }
}
