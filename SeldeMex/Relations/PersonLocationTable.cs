/*
 * Reads location records for one person type from a table chosen by that type, optionally narrowed
 * to one location type fixed at construction. GetTableName supplies the table for both queries,
 * and GetInstanceFromRow maps each returned row into a model.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    public class PersonLocationTable : ZalvoviaTable
    {
        /// <summary>
        /// Both fields are set only by the constructors and shape every query: _personType picks
        /// the table and _locationType the filter.
        /// </summary>
        private EnumPersonType _personType;
        private int _locationType;

        public PersonLocationTable(EnumPersonType personType, int locationType, string dataSetCode) : base(dataSetCode)
        {
            _personType = personType;
            _locationType = locationType;
        }

        public PersonLocationTable(EnumPersonType personType, int locationType, ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _personType = personType;
            _locationType = locationType;
        }

        public PersonLocationTable(EnumPersonType personType, int locationType, ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) : base(zalvoviaDataSet, dbManager)
        {
            _personType = personType;
            _locationType = locationType;
        }

        /// <summary>
        /// The table's Code column becomes the model's ID, parsed as an int.
        /// </summary>
        public PersonLocationModel GetInstanceFromRow(DataRow row)
        {
            return new PersonLocationModel
            {
                ID = TryParseHelper.TryParseInt(row["Code"].ToString()),
                Description = TryParseHelper.TryParseString(row["Description"]),
                LocationType = TryParseHelper.TryParseInt(row["LocationType"].ToString()),
            };
        }

        /// <summary>
        /// Only Customer, Supplier and Prospect map to a table name. Any other person type returns
        /// an empty string, which leaves the queries with no table after FROM.
        /// </summary>
        public string GetTableName()
        {
            string tableName = "";

            switch (_personType)
            {
                case EnumPersonType.Customer:
                    tableName = "CustomerLocation";
                    break;
                case EnumPersonType.Supplier:
                    tableName = "SupplierLocation";
                    break;
                case EnumPersonType.Prospect:
                    tableName = "ProspectLocation";
                    break;
            }

            return tableName;
        }
        
        public PersonLocationModels GetAllPersonLocations()
        {
            PersonLocationModels personLocationModels = new PersonLocationModels();
            
            string query = "SELECT * FROM " + GetTableName();
            List<Parameter> parameters = new List<Parameter>();

            // Here -1 means no filter. For example, locationType 2 with a customer gives "SELECT *
            // FROM CustomerLocation WHERE LocationType = @locationType ORDER BY Code".
            if (_locationType != -1)
            {
                query = query + " WHERE LocationType = @locationType";
                Parameter param = new Parameter("locationType", _locationType, SqlDbType.Int);
                parameters.Add(param);
            }

            query = query + " ORDER BY Code";
            DataTable personLocationsTable = GetRows(query, parameters, out ResponseStatus response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in personLocationsTable.Rows)
                {
                    PersonLocationModel personLocation = GetInstanceFromRow(row);
                    personLocationModels.PersonLocationModelList.Add(personLocation);
                }
            }

            // The status is attached even when the query fails, and in that case the list stays
            // empty.
            personLocationModels.Response = response;

            return personLocationModels;
        }

        /// <summary>
        /// Unlike GetAllPersonLocations, this always filters on locationType, so -1 matches no rows
        /// here. Rows[0] is read only when the query returns a row, so an unknown id yields an empty model.
        /// </summary>
        public PersonLocationModel GetPersonLocationByID(int id)
        {
            PersonLocationModel perLocModel = new PersonLocationModel();

            string query = "SELECT * FROM " + GetTableName() + " WHERE Code = @id AND LocationType = @locationType";
            List<Parameter> parameters = new List<Parameter>();
            // Both the id and the constructor's location type are bound, so a code only matches
            // within that location type.
            Parameter param = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("locationType", _locationType, SqlDbType.Int);
            parameters.Add(param);

            DataTable personLocationTable;

            personLocationTable = GetRows(query, parameters, out ResponseStatus response);

            if (response.RequestSuccessful && personLocationTable.Rows.Count > 0)
            {
                perLocModel = GetInstanceFromRow(personLocationTable.Rows[0]);
            }

            perLocModel.Response = response;

            return perLocModel;
        }
    }
}
