/*
 * Describes one prospect list filter for the mobile app: its ID, filter type, enabled flag and
 * filter values held in one string. A list class holds such filters with a ResponseStatus. A new
 * filter is a disabled category filter with empty values, and the list starts empty.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class MobileAppDefProspFilterModel
    {
        public MobileAppDefProspFilterModel()
        {
            MobileAppDefProspFilterID = 0;
            ProspFilterType = EnumMobileAppDefProspFilterType.CategoryFilter;
            IsEnabled = false;
            FilterValues = "";
        }

        public int MobileAppDefProspFilterID { get; set; }
        public EnumMobileAppDefProspFilterType ProspFilterType { get; set; }
        public bool IsEnabled { get; set; }
        public string FilterValues { get; set; }
    }

    public class MobileAppDefProspFilterModels
    {
        public MobileAppDefProspFilterModels()
        {
            ProspectListFilters = new List<MobileAppDefProspFilterModel>();
            Response = null;
        }

        public List<MobileAppDefProspFilterModel> ProspectListFilters { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
