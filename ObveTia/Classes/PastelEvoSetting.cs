/*
 * Holds connection settings for an Evolution database and for a common database, each with a
 * server name, user, password and database name. It also holds a UseDefaultEvoCommon flag, a
 * branch ID and a ResponseStatus. The empty constructor leaves strings and Response null, and
 * numbers at zero.
 */
namespace ObveTia.Classes
{
    public class PastelEvoSetting
    {
        public int ID { get; set; }
        public string ServerName { get; set; }
        public string ServerUser { get; set; }
        public string ServerPass { get; set; }
        public string EvolutionDBName { get; set; }
        public bool UseDefaultEvoCommon { get; set; }
        public string CommonServerName { get; set; }
        public string CommonServerUser { get; set; }
        public string CommonServerPass { get; set; }
        public string CommonDBName { get; set; }
        public int EvoBranchID { get; set; }

        /// <summary>
        /// The ResponseCode and ResponseMessage will be attached to this base class.
        /// </summary>
        public ResponseStatus Response { get; set; }


        public PastelEvoSetting()
        { 
        }


    }
}
