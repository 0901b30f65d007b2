/*
 * Serves Web API endpoints to list, read, create and update scheduled tasks in a Relations data
 * set. The list action reads one user's tasks between two dates with a status filter, and can
 * attach that user's record. The single-task action can attach the full user list and, for
 * completed tasks, read the completion note from a text file under the data set's correspondence
 * path. Create and update both go through the same save call and differ only in their ID rule.
 * Errors are returned in the model's Response or as a ResponseStatus.
 */
using System.Web.Http;

using SeldeMex.Relations;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using ObroFen.Classes;

namespace ObroFen.ControllersRelations {
    [RoutePrefix("api/scheduledtasks")]
    [Authorize]
    public class ScheduledTaskController : ApiController {
        #region Private constants

        /// <summary>
        /// Folder name appended to CorrespondencePath to locate completion note files.
        /// </summary>
        private const string SCHEDULE_NOTE_SUB_DIRECTORY = "Mail";

        #endregion //Private constants

        #region RESTful methods

        [HttpGet]
        [Route("{dataSetCode}/{zalvoviaUserID:int}/{dateStart}/{dateEnd}/{taskStatusFilter:int}/{loadUser:bool}")]
        public ScheduledTaskModels Get(string dataSetCode, int zalvoviaUserID, string dateStart, string dateEnd, int taskStatusFilter, bool loadUser) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ScheduledTaskModels scheduledTaskModels = new ScheduledTaskModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    ScheduleTable scheduleTable = new ScheduleTable(zalvoviaDataSet);
                    // The dates are passed on as the route strings, and the status filter int is
                    // cast to EnumScheduledTaskStatus without a range check.
                    scheduledTaskModels = scheduleTable.GetScheduledTasksByUserID(zalvoviaUserID, dateStart, dateEnd, (EnumScheduledTaskStatus)taskStatusFilter);
                    // The schedule table is closed before any user table is opened, so the two
                    // connections are not held at once.
                    scheduleTable.CloseConnection();

                    // The user is attached only if the lookup succeeds. A failed lookup leaves
                    // ZalvoviaUserInstance unset and does not fail the task list.
                    if (loadUser) {
                        ZalvoviaUserTableRelations zalvoviaUserTable = new ZalvoviaUserTableRelations(zalvoviaDataSet);
                        ZalvoviaUserModel zalvoviaUserModel = zalvoviaUserTable.GetZalvoviaUserByID(zalvoviaUserID);
                        if (zalvoviaUserModel.Response.RequestSuccessful) {
                            scheduledTaskModels.ZalvoviaUserInstance = zalvoviaUserModel;
                        }
                        zalvoviaUserTable.CloseConnection();
                    }
                }
                else
                    scheduledTaskModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                scheduledTaskModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return scheduledTaskModels;
        }

        [HttpGet]
        [Route("{dataSetCode}/{id:int}/{loadUserList:bool}/")]
        public ScheduledTaskModel Get(string dataSetCode, int id, bool loadUserList) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ScheduledTaskModel scheduledTaskModel = new ScheduledTaskModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                    ScheduleTable scheduleTable = new ScheduleTable(zalvoviaDataSet);
                    // Loaded and closed first; the user list and note file steps below add to this
                    // model and do not replace it.
                    scheduledTaskModel = scheduleTable.GetScheduledTaskByID(id);
                    scheduleTable.CloseConnection();

                    if (loadUserList) {
                        // This user table is closed once the list is loaded, like the one in the
                        // list endpoint.
                        ZalvoviaUserTableRelations zalvoviaUserTable = new ZalvoviaUserTableRelations(zalvoviaDataSet);
                        scheduledTaskModel.ZalvoviaUsers = zalvoviaUserTable.GetAllZalvoviaUsers().ZalvoviaUserModelList;
                        zalvoviaUserTable.CloseConnection();
                    }

                    // The note is read from a file only when all three hold: the task is
                    // Completed, its note is kept in a file, and the file name is not empty.
                    // Otherwise CompletedNote keeps whatever the table returned.
                    if (scheduledTaskModel.GetTaskStatus() == EnumScheduledTaskStatus.Completed &&
                        scheduledTaskModel.CompletedNoteInFile && scheduledTaskModel.CompletedNoteFileName.Length > 0) {

                        // Built by plain concatenation, so CorrespondencePath must end with a
                        // separator. For example "C:\Corr\" gives "C:\Corr\Mail\".
                        string scheduleNoteDirectoryPath = zalvoviaDataSet.CorrespondencePath + SCHEDULE_NOTE_SUB_DIRECTORY + "\\";
                        FileHelper fileHelper = new FileHelper(scheduleNoteDirectoryPath, scheduledTaskModel.CompletedNoteFileName);

                        scheduledTaskModel.CompletedNote = fileHelper.GetCorrTextFileContents();
                    }
                }
                else
                    scheduledTaskModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                scheduledTaskModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return scheduledTaskModel;
        }

        [HttpPost]
        [Route("{dataSetCode}")]
        public ResponseStatus Post(string dataSetCode, ScheduledTaskModel scheduledTaskModel) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ResponseStatus responseStatus = new ResponseStatus();

            if (zalvoviaDataSet != null) {
                // A new task must arrive with ID 0. This check runs before the client check, so a
                // non-Relations data set with a non-zero ID gets the ID error.
                if (scheduledTaskModel.ID == 0) {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                        ScheduleTable scheduleTable = new ScheduleTable(zalvoviaDataSet);
                        // The same SaveScheduledTask call as in Put; the ID check before it is the
                        // only difference between create and update.
                        responseStatus = scheduleTable.SaveScheduledTask(scheduledTaskModel);
                        scheduleTable.CloseConnection();
                    }
                    else
                        responseStatus = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
                else
                    responseStatus.ResponseError = "New scheduled task must not contain an ID.";
            }
            else
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return responseStatus;
        }

        [HttpPut]
        [Route("{dataSetCode}/{id:int}")]
        public ResponseStatus Put(string dataSetCode, int id, ScheduledTaskModel scheduledTaskModel) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);

            ResponseStatus responseStatus = new ResponseStatus();

            if (zalvoviaDataSet != null) {
                // The ID in the body decides which task is saved; the route id is not read in this
                // method.
                if (scheduledTaskModel.ID > 0) {
                    if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.Relations) {
                        ScheduleTable scheduleTable = new ScheduleTable(zalvoviaDataSet);
                        responseStatus = scheduleTable.SaveScheduledTask(scheduledTaskModel);
                        scheduleTable.CloseConnection();
                    }
                    else
                        responseStatus = ControllerHelper.GetDataSetRelationsOnlyResponse();
                }
                else
                    responseStatus.ResponseError = "Existing scheduled task must contain an ID.";
            }
            else
                responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return responseStatus;
        }
        #endregion //RESTful methods
    }
}
