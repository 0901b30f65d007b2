/*
 * Stores and retrieves damage photos in the DamagePhotos table, keyed by a damage GUID and a file
 * name, through the inherited GetRows and ModifyRows. Both read methods map rows with
 * GetInstanceFromRow. Only the single-photo read loads the image bytes, while the listing query
 * leaves out ImageData and returns only the ID, GUID and file name.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Property
{
	public class DamagePhotosTable : ZalvoviaTable
	{
		public DamagePhotosTable(string dataSetCode) : base(dataSetCode)
		{
		}

		public DamagePhotosTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
		{
		}

		/// <summary>
		/// loadImageData must be false when the query omits the ImageData column. When it is true,
		/// the column must hold a byte array or the cast throws.
		/// </summary>
		private ServerDamagePhoto GetInstanceFromRow(DataRow row, bool loadImageData)
		{
			ServerDamagePhoto instance = new ServerDamagePhoto()
			{
				DamagePhotoID = TryParseHelper.TryParseInt(row["DamagePhotoID"]),
				DamageGUID = TryParseHelper.TryParseString(row["DamageGUID"]),
				FileName = TryParseHelper.TryParseString(row["FileName"]),
			};

			if (loadImageData)
				instance.ImageData = (byte[])row["ImageData"];

			return instance;
		}

		public ServerDamagePhoto GetDamagePhoto(string damageGUID, string fileName)
		{
			string query = "SELECT * FROM DamagePhotos WHERE DamageGUID = @damageGUID AND FileName = @fileName";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("damageGUID", damageGUID, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("fileName", fileName, SqlDbType.VarChar);
			parameters.Add(parameter);

			DataTable table = GetRows(query, parameters, out ResponseStatus response);
			ServerDamagePhoto serverDamagePhoto = new ServerDamagePhoto();

			// Exactly one row is required. No match, or two rows saved under the same GUID and
			// file name, yields an empty photo that carries the query's response.
			if (response.RequestSuccessful && table.Rows.Count == 1)
			{
				serverDamagePhoto = GetInstanceFromRow(table.Rows[0], true);
			}

			serverDamagePhoto.Response = response;
			return serverDamagePhoto;
		}

		public ServerDamagePhotoInfoList GetDamagePhotoInfoList(string damageGUID)
		{
			string query = "SELECT DamagePhotoID, DamageGUID, FileName FROM DamagePhotos WHERE DamageGUID = @damageGUID";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("damageGUID", damageGUID, SqlDbType.VarChar);
			parameters.Add(parameter);

			DataTable table = GetRows(query, parameters, out ResponseStatus response);
			ServerDamagePhotoInfoList serverDamagePhotoInfoList = new ServerDamagePhotoInfoList();

			if (response.RequestSuccessful)
			{
				// Image bytes are not read here, so each listed photo carries only its ID, GUID
				// and file name.
				foreach (DataRow row in table.Rows)
				{
					ServerDamagePhoto damagePhoto = GetInstanceFromRow(row, false);
					serverDamagePhotoInfoList.DamagePhotoInfoList.Add(damagePhoto);
				}
			}

			serverDamagePhotoInfoList.Response = response;
			return serverDamagePhotoInfoList;
		}

		/// <summary>
		/// A plain insert with no existence check. Saving the same GUID and file name twice leaves
		/// two rows, and GetDamagePhoto then returns an empty photo for that pair.
		/// </summary>
		public ResponseStatus SaveDamagePhoto(string damageGUID, string fileName, byte[] imageData)
		{
			string query = "INSERT INTO DamagePhotos(DamageGUID, FileName, ImageData) VALUES (@damageGUID, @fileName, @imageData)";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("damageGUID", damageGUID, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("fileName", fileName, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("imageData", imageData, SqlDbType.VarBinary);
			parameters.Add(parameter);
			return ModifyRows(query, parameters);
		}

		/// <summary>
		/// Matches on file name alone, so rows with that name are removed under every damage GUID.
		/// </summary>
		public ResponseStatus DeleteDamagePhoto(string fileName)
		{
			string query = "DELETE FROM DamagePhotos WHERE FileName = @fileName";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("fileName", fileName, SqlDbType.VarChar);
			parameters.Add(parameter);
			return ModifyRows(query, parameters);
		}
	}
}
