/*
 * Describes a data set by code, name and integer interface type, and a list class that collects
 * such entries, created empty, with a ResponseStatus.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ZalvoviaDataSetInfo
    {
        public ZalvoviaDataSetInfo()
        {
            DataSetCode = "";
            DataSetName = "";
            // Starts at -1 rather than 0, so an unset value can be told apart from a type of zero.
            InterfaceType = -1;
        }

        public string DataSetCode { get; set; }
        public string DataSetName { get; set; }
        public int InterfaceType { get; set; }
    }

    public class ZalvoviaDataSetInfoList
    {
        public ZalvoviaDataSetInfoList()
        {
            DataSetList = new List<ZalvoviaDataSetInfo>();
            Response = null;
        }

        public List<ZalvoviaDataSetInfo> DataSetList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
