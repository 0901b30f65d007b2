/*
 * Lists the datasets available to one device for one client id, sending back each dataset's code,
 * name and interface type.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{
    [RoutePrefix("api/novteldatasets")]
    [Authorize]
    public class ZalvoviaDataSetController : ApiController
    {
        /// <summary>
        /// zalvoviaClientID is cast directly to EnumZalvoviaClient. Together with deviceID, it
        /// selects the datasets returned by ZalvoviaDataSetsTable.
        /// </summary>
        [Route("{zalvoviaClientID:int}/{deviceID}")]
        [HttpGet]
        public ObveTia.Classes.ZalvoviaDataSetInfoList Get(int zalvoviaClientID, string deviceID)
        {
            ObveTia.Classes.ZalvoviaDataSetInfoList zalvoviaDataSetInfos = new ObveTia.Classes.ZalvoviaDataSetInfoList();
            ObveTia.Classes.ZalvoviaDataSetInfo zalvoviaDataSetInfo;            
            ZalvoviaDataSetsTable zalvoviaDataSetsTable = new ZalvoviaDataSetsTable();
            
            List<ZalvoviaDataSet> userZalvoviaDataSets = zalvoviaDataSetsTable.GetAllUserZalvoviaDataSets((EnumZalvoviaClient)zalvoviaClientID, deviceID);
            // An empty result becomes an error response with an empty list. Success is flagged
            // only when at least one dataset is found.
            if (userZalvoviaDataSets.Count > 0)
            {
                foreach(ZalvoviaDataSet zalvoviaDataSet in userZalvoviaDataSets)
                {
                    // Only the code, name and interface number are copied out. Other dataset
                    // fields, such as PastelPath, are not sent to the caller.
                    zalvoviaDataSetInfo = new ObveTia.Classes.ZalvoviaDataSetInfo()
                    {
                        DataSetCode = zalvoviaDataSet.DataSetCode,
                        DataSetName = zalvoviaDataSet.DataSetName,
                        InterfaceType = zalvoviaDataSet.ThirdPartyInterface
                    };
                    zalvoviaDataSetInfos.DataSetList.Add(zalvoviaDataSetInfo);
                }

                zalvoviaDataSetInfos.Response = new ObveTia.Classes.ResponseStatus()
                {
                    RequestSuccessful = true
                };
            }
            else
            {
                zalvoviaDataSetInfos.Response = new ObveTia.Classes.ResponseStatus()
                {
                    ResponseError = "No datasets found."
                };
            }

            return zalvoviaDataSetInfos;
        }
    }
}
