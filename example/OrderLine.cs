/*
 * Holds one order line's product, quantity, price and shipped flag as public read-write
 * properties, which the Component base can read and set by name through reflection; Program prints
 * them for each entry of an order's Lines.
 */
using Welririx.Core.Business;

namespace Sample
{
    /// <summary>
    /// One line of an order: a detail record of the sample data file.
    /// </summary>
    public class OrderLine : Component
    {
        /// <summary>
        /// Starts as empty text rather than null, so an unset product prints as nothing.
        /// </summary>
        private string m_sProduct = "";
        private int m_iQuantity;
        private decimal m_dPrice;
        private bool m_bShipped;

        public string Product
        {
            get { return this.m_sProduct; }
            set { this.m_sProduct = value; }
        }

        public int Quantity
        {
            get { return this.m_iQuantity; }
            set { this.m_iQuantity = value; }
        }

        public decimal Price
        {
            get { return this.m_dPrice; }
            set { this.m_dPrice = value; }
        }

        public bool Shipped
        {
            get { return this.m_bShipped; }
            set { this.m_bShipped = value; }
        }
    }
}
