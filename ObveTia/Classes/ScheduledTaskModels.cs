/*
 * Wraps a list of scheduled tasks, starting empty, together with an optional user instance and a
 * response, both of which start null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ScheduledTaskModels
    {
        public List<ScheduledTaskModel> ScheduledTaskModelList { get; set; }
        public ResponseStatus Response { get; set; }
        public ZalvoviaUserModel ZalvoviaUserInstance { get; set; }

        public ScheduledTaskModels()
        {
            ScheduledTaskModelList = new List<ScheduledTaskModel>();
            ZalvoviaUserInstance = null;
            Response = null;
        }
    }
}
