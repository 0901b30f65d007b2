/*
 * Describes a sales representative with a code, a description, a commission method, lists of
 * target amounts and target percentages, and a blocked flag.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SalesManModel
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public EnumSalesRepCommissionMethod CommissionMethod { get; set; }
        public List<double> TargetAmount { get; set; }
        public List<double> TargetPercentage { get; set; }
        public bool Blocked { get; set; }
        public ResponseStatus Response { get; set; }


        public SalesManModel()
        {
            Code = "";
            Description = "";
            // Commission defaults to GrossProfit, and both target lists start empty rather than
            // null.
            CommissionMethod = EnumSalesRepCommissionMethod.GrossProfit;
            TargetAmount = new List<double>();
            TargetPercentage = new List<double>();
            Blocked = false;
            Response = null;
        }
    }
}
