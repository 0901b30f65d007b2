/*
 * Describes one supplier list filter for the mobile app: its ID, filter type, enabled flag and
 * filter values held in one string. A list class holds such filters with a ResponseStatus. A new
 * filter is a disabled category filter with no values, and the list starts empty.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class MobileAppDefSuppFilterModel
    {
        public MobileAppDefSuppFilterModel()
        {
            MobileAppDefSuppFilterID = 0;
            SuppFilterType = EnumMobileAppDefSuppFilterType.CategoryFilter;
            IsEnabled = false;
            FilterValues = "";
        }

        public int MobileAppDefSuppFilterID { get; set; }
        public EnumMobileAppDefSuppFilterType SuppFilterType { get; set; }
        public bool IsEnabled { get; set; }
        public string FilterValues { get; set; }
    }

    public class MobileAppDefSuppFilterModels
    {
        public MobileAppDefSuppFilterModels()
        {
            SupplierListFilters = new List<MobileAppDefSuppFilterModel>();
            Response = null;
        }

        public List<MobileAppDefSuppFilterModel> SupplierListFilters { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
