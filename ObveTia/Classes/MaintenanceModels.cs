/*
 * Defines a maintenance entry with an ID, description and integer location type, and a list class
 * that collects such entries with a ResponseStatus; Response starts null on both.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class MaintenanceBase
    {
        public MaintenanceBase()
        {
            ID = 0;
            Description = "";
            LocationType = 0;
            Response = null;
        }

        public int ID { get; set; }
        public string Description { get; set; }
        public int LocationType { get; set; }
        public ResponseStatus Response { get; set; }
    }

    
    public class MaintenanceList
    {
        public MaintenanceList()
        {
            List = new List<MaintenanceBase>();
            Response = null;
        }

        public List<MaintenanceBase> List { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
