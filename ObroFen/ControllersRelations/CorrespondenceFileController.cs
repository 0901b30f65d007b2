/*
 * Streams correspondence documents and email attachments out of the client's correspondence
 * folder, and stores uploaded documents there with a matching database record. Downloads resolve a
 * file name, taken from the record for documents and from route values for attachments. They read
 * the file through FileHelper and return it as an attachment response; any failure leaves the
 * response at 404 Not Found with no content. Uploads read a multipart body in memory, write each
 * part under a generated name in the Documents folder and then save a Document correspondence
 * record pointing at that name. Only data sets whose client is RelationsSA are served.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web.Http;

using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using SeldeMex.Relations;

namespace ObroFen.ControllersRelations
{
    /// <summary>
    /// Represents the Web API controller for relation correspondence files.
    /// </summary>
    /// <remarks>
    /// The controller has the following base API URI format:
    /// <b>/api/correspondencefiles</b>
    /// </remarks>
    [Authorize]
    [RoutePrefix("api/correspondencefiles")]
    public class CorrespondenceFileController : ApiController
    {
		/// <summary>
		/// Represents the correspondence sub-directory for where the document files should be, from the client's correspondence file path.
		/// </summary>
		private const string DOCUMENT_CORRESPONDENCE_SUB_DIRECTORY = "Documents";
		
		/// <summary>
		/// Represents the correspondence sub-directory for where the email files should be, from the client's correspondence file path.
		/// </summary>
		private const string EMAIL_CORRESPONDENCE_SUB_DIRECTORY = "Mail";

        /// <summary>
        /// Represents the correspondence sub-directory for where the email attachment files should be, from the client's correspondence file path.
        /// </summary>
        private const string EMAIL_ATTACHMENTS_SUB_DIRECTORY = "Attachments";

        /// <summary>
        /// Downloads the document file of one correspondence record; the download carries the
        /// record's stored file name.
        /// </summary>
        [HttpGet]
        [ActionName("GetDocumentFile")]
        [Route("GetDocumentFile/{dataSetCode}/{personType:int}/{id:int}/")]
        public HttpResponseMessage GetDocumentFile(string dataSetCode, int personType, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            HttpResponseMessage resultsResponse = new HttpResponseMessage();
            // NotFound is the default, so any unmet condition below falls through to a 404 without
            // content.
            resultsResponse.StatusCode = HttpStatusCode.NotFound;

            if ((zalvoviaDataSet != null) && (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA))
            {
                string docFilePath = zalvoviaDataSet.CorrespondencePath + DOCUMENT_CORRESPONDENCE_SUB_DIRECTORY + "\\";
                CorrespondenceTable corrTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
                CorrespondenceModel corrRecordModel = corrTable.GetCorrespondenceRecord(id);

                if (corrRecordModel.Response.RequestSuccessful)
                {
					FileHelper fileHelper = new FileHelper(docFilePath, corrRecordModel.FileName);
                    Stream fileStream = fileHelper.ReadFileToStream();

                    if (fileHelper.LastError.Length == 0)
                    {
                        resultsResponse.StatusCode = HttpStatusCode.OK;
                        resultsResponse.Content = new StreamContent(fileStream);
                        // The content type is the MIME type FileHelper recorded while reading the
                        // file, and both the content length and the disposition size come from the
                        // stream's Length.
                        resultsResponse.Content.Headers.ContentType = new MediaTypeHeaderValue(fileHelper.LastFileMimeType);
                        resultsResponse.Content.Headers.ContentLength = fileStream.Length;
                        resultsResponse.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = corrRecordModel.FileName,
                            Size = fileStream.Length
                        };
                    }
                }
            }

            return resultsResponse;
        }

        /// <summary>
        /// Uploads one or more files as documents for the person; recordedBy, dateString and
        /// timeString are copied into each new record unchanged.
        /// </summary>
        [HttpPost]
        [ActionName("SaveDocumentFile")]
        [Route("SaveDocumentFile/{dataSetCode}/{personType:int}/{personCode}/{recordedBy}/{dateString}/{timeString}")]
        public async Task<ResponseStatus> SaveDocumentFile(string dataSetCode, int personType, string personCode, string recordedBy, string dateString, string timeString)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response = new ResponseStatus();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA)
                {
                    // A body that is not multipart is refused with an error status without being
                    // read.
                    if (Request.Content.IsMimeMultipartContent())
                    {
                        try
                        {
                            MultipartMemoryStreamProvider streamProvider = new MultipartMemoryStreamProvider();
                            // The whole multipart body is buffered in memory before any file is
                            // written.
                            await Request.Content.ReadAsMultipartAsync(streamProvider);

                            foreach (HttpContent fileContent in streamProvider.Contents)
                            {
                                // The disposition file name can arrive wrapped in double quotes,
                                // which are trimmed here. A part without a Content-Disposition
                                // header makes this line throw, and the catch below returns the
                                // exception message.
                                string originalFileName = fileContent.Headers.ContentDisposition.FileName.Trim(new char[] { '"' });
                                // The stored name is the current local time as day-month-year and
                                // hours-minutes-seconds, then a hyphen, a 32-hex-digit GUID and
                                // the original extension. Two uploads of the same file therefore
                                // get different names, and the original name survives only as the
                                // record's Subject.
                                string destinationFileName = System.DateTime.Now.ToString("dd-MM-yyyy HHmmss") + "-" + System.Guid.NewGuid().ToString("N") + Path.GetExtension(originalFileName);

                                Stream fileStream = await fileContent.ReadAsStreamAsync();
                                string docFilePath = zalvoviaDataSet.CorrespondencePath + DOCUMENT_CORRESPONDENCE_SUB_DIRECTORY + "\\";
                                FileHelper fileHelper = new FileHelper(docFilePath, destinationFileName);
                                fileHelper.WriteStreamToFile(fileStream);

                                // The record is saved only after the file write has succeeded, so
                                // a failed write creates no row.
                                if (fileHelper.LastError.Length == 0)
                                {
                                    CorrespondenceModel corrModel = new CorrespondenceModel()
                                    {
                                        RecordedDateString = dateString,
                                        RecordedTimeString = timeString,
                                        CorrespondenceType = EnumCorrespondenceType.Document,
                                        Subject = originalFileName,
                                        Employee = recordedBy,
                                        FileName = destinationFileName,
                                        Read = true
                                    };

                                    // Only the code field that matches the person type is filled;
                                    // a type other than these three leaves none of them set.
                                    switch ((EnumPersonType)personType)
                                    {
                                        case EnumPersonType.Customer:
                                            corrModel.CustCode = personCode;
                                            break;
                                        case EnumPersonType.Supplier:
                                            corrModel.SuppCode = personCode;
                                            break;
                                        case EnumPersonType.Prospect:
                                            corrModel.ProspCode = personCode;
                                            break;
                                    }

                                    CorrespondenceTable corrTable = new CorrespondenceTable((EnumPersonType)personType, zalvoviaDataSet);
                                    // response is reassigned for each part, so after several files
                                    // the status returned is the one from the last part processed.
                                    response = corrTable.SaveCorrespondence(corrModel, personCode);
                                }
                                else
                                    response.ResponseError = fileHelper.LastError;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // Any exception while reading parts or saving ends the loop and its
                            // message becomes the response error; parts already written stay
                            // saved.
                            response.ResponseError = ex.Message;
                        }
                    }
                    else
                        response.ResponseError = "Request format is invalid;";
                }
                else
                    response = ControllerHelper.GetDataSetRelationsOnlyResponse();
            }
            else
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();

            return response;
        }

		/// <summary>
		/// Downloads an email attachment whose stored name is built from the record id and the file
		/// name and extension given in the route; the id is not looked up in the table here.
		/// </summary>
		[HttpGet]
		[ActionName("GetEmailAttachmentFile")]
		[Route("GetEmailAttachmentFile/{dataSetCode}/{personType:int}/{id:int}/{fileName}/{fileExtension}")]
		public HttpResponseMessage GetEmailAttachmentFile(string dataSetCode, int personType, int id, string fileName, string fileExtension)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			HttpResponseMessage resultsResponse = new HttpResponseMessage();
			resultsResponse.StatusCode = HttpStatusCode.NotFound;

            if ((zalvoviaDataSet != null) && (zalvoviaDataSet.ZalvoviaClientID == EnumZalvoviaClient.RelationsSA))
            {
                // Attachments sit in the Attachments folder under Mail, which gives
                // CorrespondencePath followed by Mail\Attachments\.
                string emailAttachmentsFilePath = zalvoviaDataSet.CorrespondencePath + EMAIL_CORRESPONDENCE_SUB_DIRECTORY + "\\" +
                    EMAIL_ATTACHMENTS_SUB_DIRECTORY + "\\";
                string attachmentFileName = "";

                if (personType == (int)EnumPersonType.Prospect)
                    attachmentFileName = "PROSP";

                // Id 12, file name invoice and extension pdf give 12invoice.pdf, or
                // PROSP12invoice.pdf for a prospect, while the download itself is named plain
                // invoice.pdf.
                attachmentFileName = attachmentFileName + id.ToString() + fileName + "." + fileExtension;

				FileHelper fileHelper = new FileHelper(emailAttachmentsFilePath, attachmentFileName);

                // A built name containing any character from Path.GetInvalidFileNameChars,
                // directory separators included, is refused without calling FileExists, and so is
                // a file that does not exist.
                if ((attachmentFileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0) && fileHelper.FileExists())
                {
                    Stream fileStream = fileHelper.ReadFileToStream();

                    if (fileHelper.LastError.Length == 0)
                    {
                        resultsResponse.StatusCode = HttpStatusCode.OK;
                        resultsResponse.Content = new StreamContent(fileStream);
                        resultsResponse.Content.Headers.ContentType = new MediaTypeHeaderValue(fileHelper.LastFileMimeType);
                        resultsResponse.Content.Headers.ContentLength = fileStream.Length;
                        resultsResponse.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                        {
                            FileName = fileName + "." + fileExtension,
                            Size = fileStream.Length
                        };
                    }
                }
			}

			return resultsResponse;
		}
    }
}
