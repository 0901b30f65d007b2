using ObroFenSettings.Classes;

namespace SeldeMex.General
{
    /// <summary>
    /// The connection to one dataset's own database, built from the dataset's connection fields in
    /// the settings database.
    /// </summary>
    public class ZalvoviaDBManager : SqlDBManager
    {
        public ZalvoviaDBManager(ZalvoviaDataSet zalvoviaDataSet)
            : base(BuildConnectionString(zalvoviaDataSet.ServerName, zalvoviaDataSet.DatabaseName,
                zalvoviaDataSet.ServerUser, zalvoviaDataSet.ServerPass))
        {
        }
    }
}
