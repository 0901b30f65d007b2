/*
 * Reads supplier categories from an Evolution company in two ways: the full list through a SQL
 * query on the VenClass table, and a single category through the SDK's SupplierGroup. Both public
 * methods first check the SDK connection, catch errors into a ResponseStatus instead of throwing,
 * and set RequestSuccessful from whether the error text is empty. A synthetic "No category" entry
 * with code "0" stands for suppliers without a category; it heads the list and answers a lookup of
 * ID 0.
 */
using SeldeMex;
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionSupplierCategoryTable : EvolutionTable
    {
        public EvolutionSupplierCategoryTable(PastelEvoSetting pastelEvoSetting, bool connectSDK)
            : base(pastelEvoSetting, connectSDK)
        {
        }

        public EvolutionSupplierCategoryTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager)
            : base(pastelEvoSetting, evolutionDBManager)
        {
        }

        private DataTable GetSupplierCategoryList()
        {
            List<Parameter> parameters = new List<Parameter>();

            string sqlString = "SELECT idVenClass, Description FROM VenClass WHERE";

            if (EvolutionSettings.EvoBranchID != 0)
            {
                sqlString += " (VenClass_iBranchID IS NULL OR VenClass_iBranchID = @branchIDOne OR VenClass_iBranchID = @branchIDTwo) ORDER BY idVenClass";
            }
            else
            {
                sqlString += " (VenClass_iBranchID IS NULL OR VenClass_iBranchID = @branchIDOne) ORDER BY idVenClass";
            }

            Parameter parameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            parameters.Add(parameter);

            if (EvolutionSettings.EvoBranchID != 0)
            {
                parameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                parameters.Add(parameter);
            }

            ResponseStatus responseStatus;

            // A failed connection or query, which leaves the table without columns, is raised as an
            // exception so the caller records it in its status. An empty result is no failure.
            DataTable dataTable = GetRows(sqlString, parameters, out responseStatus);

            // A table that has columns is returned even when the status reports failure.
            if (!responseStatus.RequestSuccessful && dataTable.Columns.Count == 0)
            {
                throw new Exception(responseStatus.ResponseError);
            }

            return dataTable;
        }

        private SupplierCategoryModel GetInstance(SupplierGroup evolutionSupplierGroup)
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel()
            {
                Code = evolutionSupplierGroup.ID.ToString(),
                Description = evolutionSupplierGroup.Description
            };

            return supplierCategoryModel;
        }

        /// <summary>
        /// Code holds the numeric idVenClass as text, matching the form GetInstance produces from a
        /// SupplierGroup ID, so both paths give comparable codes.
        /// </summary>
        private SupplierCategoryModel GetInstanceFromDataRow(DataRow dataRow)
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel()
            {
                Code = TryParseHelper.TryParseInt(dataRow["idVenClass"]).ToString(),
                Description = TryParseHelper.TryParseString(dataRow["Description"])
            };

            return supplierCategoryModel;
        }

        /// <summary>
        /// Code "0" is the value GetSupplierCategoryByID treats as "no category" without calling
        /// the SDK.
        /// </summary>
        private SupplierCategoryModel GetDefaultNoCategory()
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel()
            {
                Code = "0",
                Description = "No category"
            };

            return supplierCategoryModel;
        }

        public SupplierCategoryModels GetAllSupplierCategories()
        {
            SupplierCategoryModels supplierCategoryModels = new SupplierCategoryModels();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                // The default entry is added before the query runs, so if the query throws, the
                // list still holds it alongside the error.
                supplierCategoryModels.SupplierCategoryModelList.Add(GetDefaultNoCategory());

                try
                {
                    SupplierCategoryModel supplierCategoryModel;
                    DataTable dataTable = GetSupplierCategoryList();

                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            supplierCategoryModel = GetInstanceFromDataRow(dataRow);

                            supplierCategoryModels.SupplierCategoryModelList.Add(supplierCategoryModel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Appends to the error text, so a message already present on the status is
                    // kept.
                    responseStatus.ResponseError += "Error loading supplier categories: " + ex.Message;
                }
            }
            else
            {
                // Without an SDK connection the list stays empty, not even holding the default
                // entry.
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success depends only on the error text being empty; an empty category list still
            // counts as success.
            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            supplierCategoryModels.Response = responseStatus;

            return supplierCategoryModels;
        }

        public SupplierCategoryModel GetSupplierCategoryByID(int categoryID)
        {
            SupplierCategoryModel supplierCategoryModel = new SupplierCategoryModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    // ID 0 returns the default entry with no SDK lookup; any other ID is loaded
                    // through the SupplierGroup constructor.
                    if (categoryID != 0)
                    {
                        SupplierGroup supplierGroup = new SupplierGroup(categoryID);
                        supplierCategoryModel = GetInstance(supplierGroup);
                    }
                    else
                    {
                        supplierCategoryModel = GetDefaultNoCategory();
                    }
                }
                catch (Exception ex)
                {
                    // If the SDK lookup throws, the model remains the blank one created at the
                    // start and carries only this error.
                    responseStatus.ResponseError = "Error loading supplier category: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;
            // The status is attached on every path, so callers always get a model and check
            // Response rather than catching exceptions.
            supplierCategoryModel.Response = responseStatus;

            return supplierCategoryModel;
        }

    }
}
