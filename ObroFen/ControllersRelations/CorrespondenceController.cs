/*
 * Serves correspondence for one person of one data set: the list of records, and single records
 * paired with a text file kept in the Mail sub-directory of the client's correspondence folder.
 * Reads look the record up by id to learn its file name, then read the file through FileHelper;
 * the SMS and email reads also parse the text with CorrespondenceEmailSMSFileHelper. The save
 * action writes the database row first and the text file after, because a new file's name is built
 * from the id the row receives. Each action answers with a not-found or relations-only status when
 * the data set is missing or its client is not RelationsSA.
 */
using System.Web.Http;

using ObveTia.Classes;
using ObroFenSettings.Classes;
using ObroFen.Classes;
using SeldeMex.Relations;

namespace ObroFen.ControllersRelations
{
    /// <summary>
    /// Represents the Web API controller for relation correspondence.
    /// </summary>
    /// <remarks>
    /// The controller has the following base API URI format:
    /// <b>~/api/correspondence/{dataSetCode}/{personType}</b>
    /// </remarks>
    [Authorize]
    [RoutePrefix("api/correspondence")]
    public class CorrespondenceController : ApiController
    {
        /// <summary>
        /// Represents the correspondence sub-directory for where the text file should be, from the client's correspondence file path.
        /// </summary>
        private const string TEXT_FILE_CORRESPONDENCE_SUB_DIRECTORY = "Mail";

		/// <summary>
		/// Lists the correspondence records of the person; a missing data set or a non-RelationsSA
		/// client yields the empty model carrying only an error status.
		/// </summary>
		[HttpGet]
		[Route("{dataSetCode}/{personType:int}/{personCode}")]
		public CorrespondenceModels Get(string dataSetCode, int personType, string personCode)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			CorrespondenceModels correspondenceModels = new CorrespondenceModels();

			if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
				{
					CorrespondenceTable correspondenceTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
					correspondenceModels = correspondenceTable.GetAllCorrespondence(personCode, true);
					correspondenceTable.CloseConnection();
				}
				else
					correspondenceModels.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
			}
			else
				correspondenceModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();


			return correspondenceModels;
		}

        /// <summary>
        /// Returns one record together with its text file contents and, only when loadUserList is
        /// true, the client's user list from ZalvoviaUserTableRelations.
        /// </summary>
        [HttpGet]
        [ActionName("GetTextFileCorrespondence")]
        [Route("GetTextFileCorrespondence/{dataSetCode}/{personType:int}/{id:int}/{loadUserList:bool}")]
        public CorrespondenceTextFileModel GetTextFileCorrespondence(string dataSetCode, int personType, int id, bool loadUserList)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            CorrespondenceTextFileModel corrFileModel = new CorrespondenceTextFileModel();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                {
                    // CorrespondencePath is joined with no separator of its own, so it has to end
                    // with a backslash for Mail to become a sub-folder: D:\Corr\ gives
                    // D:\Corr\Mail\.
                    string corrFilePath = zalvoviaDataSet.CorrespondencePath + TEXT_FILE_CORRESPONDENCE_SUB_DIRECTORY + "\\";
                    CorrespondenceTable corrTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
                    CorrespondenceModel corrRecordModel = corrTable.GetCorrespondenceRecord(id);

                    // A failed lookup skips the user list and the file read, and passes the
                    // lookup's own status back to the caller.
                    if (corrRecordModel.Response.RequestSuccessful)
                    {
                        if (loadUserList)
                        {
                            ZalvoviaUserTableRelations zalvoviaUserTable = new ZalvoviaUserTableRelations(zalvoviaDataSet);
                            corrFileModel.ZalvoviaUsers = zalvoviaUserTable.GetAllZalvoviaUsers().ZalvoviaUserModelList;
                        }

                        corrFileModel.CorrespondenceRecord = corrRecordModel;
                        // Clearing the record's status leaves the outer Response as the single
                        // status for the whole result.
                        corrRecordModel.Response = null;

                        FileHelper fileHelper = new FileHelper(corrFilePath, corrRecordModel.FileName);
                        corrFileModel.FileContents = fileHelper.GetCorrTextFileContents();

                        // An empty LastError is taken as a successful read. On any file error the
                        // model is rebuilt holding only the error, so the record and user list
                        // loaded above are not returned.
                        if (fileHelper.LastError.Length == 0)
                            corrFileModel.Response = new ResponseStatus() { RequestSuccessful = true };
                        else
                            corrFileModel = new CorrespondenceTextFileModel() { Response = new ResponseStatus() { ResponseError = fileHelper.LastError } };
                    }
                    else
                        corrFileModel.Response = corrRecordModel.Response;

                    // Closed on both the found and not-found paths, after the file has been read.
                    corrTable.CloseConnection();
                }
                else
                    corrFileModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                corrFileModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();


            return corrFileModel;
        }

        /// <summary>
        /// Saves a correspondence record for the person and writes its text contents to a file in
        /// the Mail folder; a record ID of 0 marks a new record.
        /// </summary>
        [HttpPost]
        [ActionName("SaveTextFileCorrespondence")]
        [Route("SaveTextFileCorrespondence/{dataSetCode}/{personType:int}/{personCode}")]
        public ResponseStatus SaveTextFileCorrespondence(string dataSetCode, int personType, string personCode, CorrespondenceTextFileModel corrTextFileModel)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;
            string fileName = "";

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                {
                    string corrFilePath = zalvoviaDataSet.CorrespondencePath + TEXT_FILE_CORRESPONDENCE_SUB_DIRECTORY + "\\";
                    CorrespondenceModel corrRecordModel = corrTextFileModel.CorrespondenceRecord;
                    CorrespondenceTable corrTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);

                    // An existing record keeps the file name stored in its row, not one from the request.
                    if (corrRecordModel.ID != 0)
                        corrRecordModel.FileName = corrTable.GetCorrespondenceRecord(corrRecordModel.ID).FileName;

                    // The row is saved first because a new record's file name contains the id it
                    // is given, and that id only exists after this call.
                    response = corrTable.SaveCorrespondence(corrRecordModel, personCode);
                    if (response.RequestSuccessful)
                    {
                        // A new file is named from the new id and the person code, with a PROSP
                        // prefix for prospects only. New id 57 and person code C001 give
                        // 57C001.txt for a customer and PROSP57C001.txt for a prospect.
                        if (corrRecordModel.ID == 0)
                        {
                            if (personType == (int)EnumPersonType.Prospect)
                                fileName = "PROSP";

                            fileName = fileName + response.NewRecordID.ToString() + personCode + ".txt";
                        }
                        else
                            fileName = corrRecordModel.FileName;

                        FileHelper fileHelper = new FileHelper(corrFilePath, fileName);
                        // The contents are written for both new and existing records; an existing
                        // record's contents go to the file name read back from its row.
                        fileHelper.SaveCorrTextFile(corrTextFileModel.FileContents);

                        // Only a new row needs its file name stored, and that happens after the
                        // file has been written; existing rows already hold their name.
                        if (corrRecordModel.ID == 0)
                            corrTable.UpdateCorrespondenceFileName(response.NewRecordID, fileName);
                    }

                    corrTable.CloseConnection();
                }
                else
                    response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return response;
        }

        /// <summary>
        /// Reads a record's text file and parses it into an email/SMS model; the record is attached
        /// only when parsing reports success.
        /// </summary>
        [HttpGet]
        [ActionName("GetSMSFileCorrespondence")]
        [Route("GetSMSFileCorrespondence/{dataSetCode}/{personType:int}/{id:int}")]
        public CorrespondenceEmailSMSFileModel GetSMSFileCorrespondence(string dataSetCode, int personType, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            CorrespondenceEmailSMSFileModel corrFileModel = new CorrespondenceEmailSMSFileModel();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                {
                    string corrFilePath = zalvoviaDataSet.CorrespondencePath + TEXT_FILE_CORRESPONDENCE_SUB_DIRECTORY + "\\";
                    CorrespondenceTable corrTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
                    CorrespondenceModel corrRecordModel = corrTable.GetCorrespondenceRecord(id);

                    if (corrRecordModel.Response.RequestSuccessful)
                    {
                        FileHelper fileHelper = new FileHelper(corrFilePath, corrRecordModel.FileName);
                        string fileContents = fileHelper.GetCorrTextFileContents();

                        // A read error returns a fresh model carrying only that error, without the
                        // record.
                        if (fileHelper.LastError.Length == 0)
                        {
                            CorrespondenceEmailSMSFileHelper corrFileHelper = new CorrespondenceEmailSMSFileHelper(fileContents);
                            // The parser builds a new model that replaces the one created above,
                            // so its Response decides whether the record is attached.
                            corrFileModel = corrFileHelper.GetCorrEmailSMSFileModel();

                            if (corrFileModel.Response.RequestSuccessful)
                            {
                                corrFileModel.CorrespondenceRecord = corrRecordModel;
                                corrRecordModel.Response = null;
                            }
                        }
                        else
                            corrFileModel = new CorrespondenceEmailSMSFileModel() { Response = new ResponseStatus() { ResponseError = fileHelper.LastError } };
                    }
                    else
                        corrFileModel.Response = corrRecordModel.Response;

                    corrTable.CloseConnection();
                }
                else
                    corrFileModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                corrFileModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();


            return corrFileModel;
        }

        /// <summary>
        /// Works like the SMS read, reading from the same Mail folder and parsing with the same
        /// helper, but uses guard clauses that return early for a missing or non-RelationsSA data
        /// set.
        /// </summary>
        [HttpGet]
        [ActionName("GetEmailFileCorrespondence")]
        [Route("GetEmailFileCorrespondence/{dataSetCode}/{personType:int}/{personCode}/{id:int}")]
        public CorrespondenceEmailSMSFileModel GetEmailFileCorrespondence(string dataSetCode, int personType, string personCode, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            CorrespondenceEmailSMSFileModel emailFileModel = new CorrespondenceEmailSMSFileModel();

            if (zalvoviaDataSet == null)
            {
                emailFileModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
                return emailFileModel;
            }

            if (zalvoviaDataSet.ZalvoviaClientID != EnumZalvoviaClient.RelationsSA)
            {
                emailFileModel.Response = ControllerHelper.GetDataSetRelationsOnlyResponse();
                return emailFileModel;
            }

            string mailFolder = zalvoviaDataSet.CorrespondencePath + TEXT_FILE_CORRESPONDENCE_SUB_DIRECTORY + "\\";
            CorrespondenceTable recordTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
            CorrespondenceModel emailRecord = recordTable.GetCorrespondenceRecord(id);

            if (!emailRecord.Response.RequestSuccessful)
                emailFileModel.Response = emailRecord.Response;
            else
            {
                FileHelper mailFileHelper = new FileHelper(mailFolder, emailRecord.FileName);
                string mailText = mailFileHelper.GetCorrTextFileContents();

                if (mailFileHelper.LastError.Length > 0)
                    emailFileModel = new CorrespondenceEmailSMSFileModel() { Response = new ResponseStatus() { ResponseError = mailFileHelper.LastError } };
                else
                {
                    // The parsed model replaces emailFileModel; when parsing fails, its own error
                    // status is returned and the record is left off.
                    emailFileModel = new CorrespondenceEmailSMSFileHelper(mailText).GetCorrEmailSMSFileModel();

                    if (emailFileModel.Response.RequestSuccessful)
                    {
                        emailFileModel.CorrespondenceRecord = emailRecord;
                        emailRecord.Response = null;
                    }
                }
            }

            // Reached on every path past the early returns, so the connection is closed whether
            // the lookup, the read or the parse failed.
            recordTable.CloseConnection();

            return emailFileModel;
        }
    }
}
