namespace ObveTia.Classes
{
    /// <summary>
    /// The Dashboard class serves as a container class for the whole dashboard,
    /// containing multiple aspects
    /// </summary>
    public class Dashboard
    {
        /// <summary>
        /// Every section and the Response are created up front, so a new dashboard never has null
        /// sub-objects.
        /// </summary>
        public Dashboard()
        {
            PortfolioDashboardData = new PortfolioDashboard();
            SizeDashboardData = new SizeDashboard();
            FinancialDashboardData = new FinancialDashboard();
            Response = new ResponseStatus();
        }


        public PortfolioDashboard PortfolioDashboardData { get; set; }

        public SizeDashboard SizeDashboardData { get; set; }

        public FinancialDashboard FinancialDashboardData { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
