/*
 * Holds a list of Damage records, created empty, plus a ResponseStatus that starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class Damages
    {
        public Damages()
        {
            DamageList = new List<Damage>();
            Response = null;
        }

        public List<Damage> DamageList { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
