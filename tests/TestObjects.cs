/*
 * Business objects, a rule component and an agency object for the imports in these tests to fill.
 * Order and Line are plain property bags set through the template's keywords. TextRules holds the
 * methods that derived keywords call by name, and OrderExtra in the TestAgency namespace is the
 * personalized child that an agency actor fills.
 */
using System;
using Welririx.Core.Business;

// The business objects, agency object and rule component that the tests import into, as a
// caller of the engine has its own.
namespace ImportTests
{
    public class Order : Component
    {
        private int m_iNumber;
        private string m_sCustomer = "";
        private DateTime m_dtOrderDate;
        private decimal m_dTotal;
        private bool m_bPaid;
        private string m_sNote = "";
        private ComponentCollection m_objLines;

        public int Number { get { return m_iNumber; } set { m_iNumber = value; } }
        public string Customer { get { return m_sCustomer; } set { m_sCustomer = value; } }
        public DateTime OrderDate { get { return m_dtOrderDate; } set { m_dtOrderDate = value; } }
        public decimal Total { get { return m_dTotal; } set { m_dTotal = value; } }
        public bool Paid { get { return m_bPaid; } set { m_bPaid = value; } }
        public string Note { get { return m_sNote; } set { m_sNote = value; } }
        /// <summary>
        /// Set through the LINES actor's relationship to KW_LINES, and null on an order that
        /// nothing sets it on.
        /// </summary>
        public ComponentCollection Lines { get { return m_objLines; } set { m_objLines = value; } }
    }

    public class Line : Component
    {
        private string m_sProduct = "";
        private int m_iQuantity;

        public string Product { get { return m_sProduct; } set { m_sProduct = value; } }
        public int Quantity { get { return m_iQuantity; } set { m_iQuantity = value; } }
    }

    /// <summary>
    /// The rule methods that the test keyword file's derived keywords name.
    /// </summary>
    public class TextRules : Component
    {
        /// <summary>
        /// Join("ab", "Acme", "-HQ", 3) gives "ab/Acme-HQ/3". The site suffix is appended to the
        /// customer with no separator.
        /// </summary>
        public string Join(string p_sValue, string p_sCustomer, string p_sSite, int p_iCount)
        {
            return p_sValue + "/" + p_sCustomer + p_sSite + "/" + p_iCount;
        }

        /// <summary>
        /// Turns the previous rule's "ab/Acme-HQ/3" into "AB/ACME-HQ/3" for KW_CODE.
        /// </summary>
        public string Upper(string p_sValue)
        {
            return p_sValue.ToUpper();
        }

        /// <summary>
        /// Takes no parameters, matching KW_UNNAMED's second rule, which lists none.
        /// </summary>
        public string Unnamed()
        {
            return "unnamed";
        }
    }
}

namespace TestAgency
{
    /// <summary>
    /// Sits in the TestAgency namespace and implements IEnhancedComponent, which
    /// LoadPersonalizedComponent and the _BOLINK actor tests rely on.
    /// </summary>
    public class OrderExtra : Component, IEnhancedComponent
    {
        private string m_sRegion = "";

        public string Region { get { return m_sRegion; } set { m_sRegion = value; } }
    }
}
