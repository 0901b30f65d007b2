/*
 * Lists warehouses with SQL on WhseMst through the base GetRows and fetches a single warehouse
 * through the SDK's Warehouse class. Both results become a MultiStoreModel with Blocked set to
 * false. The list goes through the database manager and its KeepConnectionOpen handling, while the
 * lookup by code goes through the SDK and never touches the manager. Errors follow the same
 * pattern as the other table classes: a ResponseStatus is attached to the result and
 * RequestSuccessful is set from whether ResponseError is empty.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionWarehouseTable : EvolutionTable
    {
        private const string NO_WAREHOUSES_FOUND = "No warehouses found.";

        /// <summary>
        /// This class offers only the connectSDK constructor, so it always builds its own database
        /// manager.
        /// </summary>
        public EvolutionWarehouseTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        {
        }

        /// <summary>
        /// Copies Code and Description from the SDK object.
        /// </summary>
        private MultiStoreModel GetInstance(Warehouse evolutionWarehouse)
        {
            MultiStoreModel warehouse = new MultiStoreModel()
            {
                Code = evolutionWarehouse.Code,
                Description = evolutionWarehouse.Description,
                Blocked = false
            };
            return warehouse;
        }

        /// <summary>
        /// The table's Name column becomes Description. Code is copied as it is.
        /// </summary>
        private MultiStoreModel GetInstanceFromDataRow(DataRow dataRow)
        {
            MultiStoreModel warehouse = new MultiStoreModel()
            {
                Code = TryParseHelper.TryParseString(dataRow["Code"]),
                Description = TryParseHelper.TryParseString(dataRow["Name"]),
                Blocked = false
            };
            return warehouse;
        }

        /// <summary>
        /// Uses the same branch filter as the tax rates. Example: EvoBranchID 5 matches NULL, 0 or
        /// 5, and 0 matches only NULL or 0. SELECT * returns every column, but only Code and Name
        /// are read. There is no row cap, and rows are ordered by Code.
        /// </summary>
        private DataTable GetWarehouseList()
        {
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT * FROM WhseMst WHERE";
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " (WhseMst_iBranchID IS NULL OR WhseMst_iBranchID = @branchIDOne OR WhseMst_iBranchID = @branchIDTwo) ORDER BY Code";
            }
            else
            {
                query += " (WhseMst_iBranchID IS NULL OR WhseMst_iBranchID = @branchIDOne) ORDER BY Code";
            }
            Parameter param = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(param);
            if (EvolutionSettings.EvoBranchID != 0)
            {
                param = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(param);
            }
            return GetRows(query, parameters, out ResponseStatus response);
        }

        /// <summary>
        /// No rows gives an empty list with "No warehouses found." Warehouses mapped before an
        /// exception stay in the list.
        /// </summary>
        public MultiStoreModels GetAllWarehouses()
        {
            MultiStoreModels warehouses = new MultiStoreModels();
            ResponseStatus response = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    MultiStoreModel warehouse;
                    DataTable dataTable = GetWarehouseList();
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                warehouse = GetInstanceFromDataRow(dataRow);
                                warehouses.MultiStoreModelList.Add(warehouse);
                            }
                        }
                        else
                        {
                            response.ResponseError = NO_WAREHOUSES_FOUND;
                        }
                    }
                    else
                    {
                        response.ResponseError = NO_WAREHOUSES_FOUND;
                    }
                }
                catch (Exception ex)
                {
                    // Uses += so the exception text is added after any message already stored.
                    response.ResponseError += "Error loading Warehouses: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            warehouses.Response = response;
            return warehouses;
        }

        /// <summary>
        /// Whatever the Warehouse constructor throws for this code is reported as "Error loading
        /// Warehouse: " plus the message. In that case the returned model is the fresh
        /// MultiStoreModel created above, with only Response set.
        /// </summary>
        public MultiStoreModel GetWarehouseByCode(string code)
        {
            MultiStoreModel warehouseModel = new MultiStoreModel();
            ResponseStatus response = new ResponseStatus();
            if (EvolutionSDKConnected)
            {
                try
                {
                    Warehouse evolutionWarehouse = new Warehouse(code);
                    warehouseModel = GetInstance(evolutionWarehouse);
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading Warehouse: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            warehouseModel.Response = response;
            return warehouseModel;
        }
    }
}
