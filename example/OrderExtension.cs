using Welririx.Core.Business;

namespace Acme
{
    /// <summary>
    /// The Acme agency's own extension of an order.
    /// </summary>
    public class OrderExtension : Component, IEnhancedComponent
    {
        private string m_sSalesRegion = "";

        public string SalesRegion
        {
            get { return this.m_sSalesRegion; }
            set { this.m_sSalesRegion = value; }
        }
    }
}
