/*
 * Describes one customer list filter for the mobile app: its ID, filter type, enabled flag and
 * filter values held in one string. A list class holds such filters with a ResponseStatus. A new
 * filter is a disabled category filter with no values, and the list starts empty.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class MobileAppDefCustFilterModel
    {
        public MobileAppDefCustFilterModel()
        {
            MobileAppDefCustFilterID = 0;
            CustFilterType = EnumMobileAppDefCustFilterType.CategoryFilter;
            IsEnabled = false;
            FilterValues = "";
        }

        public int MobileAppDefCustFilterID { get; set; }
        public EnumMobileAppDefCustFilterType CustFilterType { get; set; }
        public bool IsEnabled { get; set; }
        public string FilterValues { get; set; }
    }

    public class MobileAppDefCustFilterModels
    {
        public MobileAppDefCustFilterModels()
        {
            CustomerListFilters = new List<MobileAppDefCustFilterModel>();
            Response = null;
        }

        public List<MobileAppDefCustFilterModel> CustomerListFilters { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
