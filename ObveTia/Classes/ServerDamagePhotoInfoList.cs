/*
 * Wraps a list of damage photos, starting empty, with a response status that starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class ServerDamagePhotoInfoList
    {
        public List<ServerDamagePhoto> DamagePhotoInfoList { get; set; }
        public ResponseStatus Response { get; set; }

        public ServerDamagePhotoInfoList()
        {
            DamagePhotoInfoList = new List<ServerDamagePhoto>();
            Response = null;
        }
    }
}
