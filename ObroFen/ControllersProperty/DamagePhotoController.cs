/*
 * Stores and serves JPEG photos attached to a damage, keyed by the damage's GUID. Uploads arrive
 * as multipart content, and each part is saved separately through SavePhotoToDatabase, which turns
 * any failure into an error string. Listing returns photo info for a GUID. Download and delete
 * take a file name without extension and append ".jpg" before reaching DamagePhotosTable. The
 * class has no Authorize attribute, so the download action, which lacks its own, is the only one
 * reachable without authorization.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Property;


using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;



using System.IO;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;


namespace ObroFen.ControllersProperty
{
	[RoutePrefix("api/damagephotos")]
	public class DamagePhotoController : ApiController
	{
		private const string DAMAGE_PHOTO_FILE_EXTENSION = ".jpg";

		public DamagePhotoController()
		{
		}

		[HttpGet]
		[Route("{dataSetCode}/{damageGUID}/{fileName}")]
		public HttpResponseMessage Get(string dataSetCode, string damageGUID, string fileName)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			HttpResponseMessage httpResponseMessage = new HttpResponseMessage();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					fileName = string.Concat(fileName, DAMAGE_PHOTO_FILE_EXTENSION);
					DamagePhotosTable DamagePhotosTable = new DamagePhotosTable(zalvoviaDataSet);
					ServerDamagePhoto damagePhoto = DamagePhotosTable.GetDamagePhoto(damageGUID, fileName);
					if (!damagePhoto.Response.RequestSuccessful)
					{
						httpResponseMessage.StatusCode = HttpStatusCode.NotFound;
					}
					else
					{
						MemoryStream memoryStream = new MemoryStream(damagePhoto.ImageData);
						httpResponseMessage.StatusCode = HttpStatusCode.OK;
						httpResponseMessage.Content = new StreamContent(memoryStream);
						httpResponseMessage.Content.Headers.ContentType = new MediaTypeHeaderValue("image/jpg");
						httpResponseMessage.Content.Headers.ContentLength = new long?(memoryStream.Length);
						httpResponseMessage.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
						{
							FileName = fileName,
							Size = new long?(memoryStream.Length)
						};
					}
				}
				else
				{
					httpResponseMessage.StatusCode = HttpStatusCode.NotFound;
				}
			}
			else
			{
				httpResponseMessage.StatusCode = HttpStatusCode.NotFound;
			}
			return httpResponseMessage;
		}

		[HttpGet]
		[Authorize]
		[ActionName("GetDamagePhotosInfoList")]
		[Route("GetDamagePhotosInfoList/{dataSetCode}/{damageGUID}/")]
		public ServerDamagePhotoInfoList GetDamagePhotosInfoList(string dataSetCode, string damageGUID)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			ServerDamagePhotoInfoList serverDamagePhotoInfoList = new ServerDamagePhotoInfoList();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DamagePhotosTable DamagePhotosTable = new DamagePhotosTable(zalvoviaDataSet);
					serverDamagePhotoInfoList = DamagePhotosTable.GetDamagePhotoInfoList(damageGUID);
				}
				else
				{
					serverDamagePhotoInfoList.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				serverDamagePhotoInfoList.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return serverDamagePhotoInfoList;
		}

		[HttpPost]
		[Authorize]
		[Route("{dataSetCode}/{damageGUID}")]
		public async Task<ResponseStatus> Post(string dataSetCode, string damageGUID)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			ResponseStatus responseStatus = new ResponseStatus();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					// Requests that are not multipart are rejected with a plain error message
					// before anything is read.
					if (this.Request.Content.IsMimeMultipartContent())
					{
						try
						{
							// MultipartMemoryStreamProvider buffers every part of the body in
							// memory before the loop runs.
							MultipartMemoryStreamProvider provider = new MultipartMemoryStreamProvider();
							await this.Request.Content.ReadAsMultipartAsync(provider);
							// Results from all parts are merged into one status: any successful
							// part sets RequestSuccessful, and each failed part overwrites
							// ResponseError. If part A is saved and part B fails, the reply has
							// RequestSuccessful true together with B's error, so a caller must
							// check both fields.
							foreach (HttpContent httpContent in provider.Contents)
							{
								string error = await this.SavePhotoToDatabase(zalvoviaDataSet, damageGUID, httpContent);
								if (error.Length == 0)
								{
									responseStatus.RequestSuccessful = true;
								}
								else
								{
									responseStatus.ResponseError = error;
								}
							}
						}
						catch (Exception exception)
						{
							responseStatus.ResponseError = exception.Message;
						}
					}
					else
					{
						responseStatus.ResponseError = "Request format is invalid;";
					}
				}
				else
				{
					responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return responseStatus;
		}

		[HttpDelete]
		[Authorize]
		[Route("{dataSetCode}/{fileName}")]
		public ResponseStatus Delete(string dataSetCode, string fileName)
		{
			ResponseStatus responseStatus;
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			if (zalvoviaDataSet == null)
			{
				responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			else if (zalvoviaDataSet.UsesZalvovia)
			{
				// As in Get, the route carries the name without extension, so deleting "front"
				// targets "front.jpg".
				fileName = string.Concat(fileName, DAMAGE_PHOTO_FILE_EXTENSION);
				DamagePhotosTable DamagePhotosTable = new DamagePhotosTable(zalvoviaDataSet);
				responseStatus = DamagePhotosTable.DeleteDamagePhoto(fileName);
			}
			else
			{
				responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
			}
			return responseStatus;
		}

		/// <summary>
		/// Returns an empty string on success or the error text otherwise, catching every
		/// exception. Because it never throws, one bad part does not stop the upload loop from
		/// saving the rest.
		/// </summary>
		private async Task<string> SavePhotoToDatabase(ZalvoviaDataSet zalvoviaDataSet, string damageGUID, HttpContent httpContent)
		{
			string error = "";
			try
			{
				// The name is taken from the part's Content-Disposition header with surrounding
				// quotes trimmed, so "\"front.jpg\"" becomes front.jpg. No extension is added
				// here, unlike Get and Delete, which append .jpg to the name they receive.
				string fileName = httpContent.Headers.ContentDisposition.FileName.Trim(new char[] { '\"' });
				byte[] imageData = await httpContent.ReadAsByteArrayAsync();
				DamagePhotosTable DamagePhotosTable = new DamagePhotosTable(zalvoviaDataSet);
				ResponseStatus responseStatus = DamagePhotosTable.SaveDamagePhoto(damageGUID, fileName, imageData);
				if (!responseStatus.RequestSuccessful)
				{
					error = responseStatus.ResponseError;
				}
				DamagePhotosTable = null;
				responseStatus = null;
			}
			catch (Exception exception)
			{
				error = exception.Message;
			}
			return error;
		}
	}
}
