/*
 * Reads selling prices from the Evolution price list tables with SQL and turns them into price
 * models for two views: every stock item with its warehouses for one price list, and one item in
 * one warehouse across all price lists. Each public method first checks EvolutionSDKConnected. It
 * then runs a private query builder through GetRows, maps each row with a private mapper and
 * returns the models with a ResponseStatus whose RequestSuccessful is true only when no error text
 * was set. The all-items view depends on the query's sort order, because item-level rows must
 * arrive before the warehouse rows grouped under them.
 */
using SeldeMex.General;
using ObveTia.Classes;
using Pastel.Evolution;
using System;
using System.Collections.Generic;
using System.Data;

namespace EvolutionDBContext.Classes
{
    public class EvolutionPriceListPricesTable : EvolutionTable
    {
        /// <summary>
        /// Reported both when a query returns no table and when it returns zero rows; the two cases
        /// are treated alike.
        /// </summary>
        private const string NO_SELLING_PRICES_ERROR = "No Inventory Sellings Prices found.";

        public EvolutionPriceListPricesTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK) { }

        public EvolutionPriceListPricesTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager) { }

        #region db methods
        /// <summary>
        /// Builds one result set holding two kinds of rows for the given price list. The first
        /// SELECT gives one row per warehouse an item is stocked in, with that warehouse's code,
        /// name, WHUsePriceDefs flag and its warehouse-specific price, or NULL prices when the left
        /// join finds none. The second SELECT gives one item-level row per item priced at warehouse
        /// ID 0, with a NULL warehouse code and UseItemPricing 0. An item with no warehouse-0 price
        /// gets no such row.
        /// </summary>
        private DataTable GetAllSellingPricesData(int priceListNameID)
        {
            List<Parameter> aParameterList = new List<Parameter>();
            string SQLCommand = "SELECT StkItem.Code As ItemCode, StkItem.Description_1 As ItemDesc, WhseMst.Code As WhseCode, WhseMst.Name As WhseDesc, WhseStk.WHUsePriceDefs As UseItemPricing, _etblPriceListPrices.fExclPrice, _etblPriceListPrices.fInclPrice FROM (((StkItem INNER JOIN WhseStk ON StkItem.StockLink = WHseStk.WHStockLink) INNER JOIN WhseMst ON WhseMst.WhseLink = WhseStk.WHWhseID) LEFT JOIN _etblPriceListPrices ON WhseStk.WHStockLink = _etblPriceListPrices.iStockID AND WhseStk.WHWhseId = _etblPriceListPrices.iWarehouseID AND _etblPriceListPrices.iPriceListNameID = @priceListNameID) WHERE StkItem.WhseItem = @warehouseItem AND";
            // Branch filter: rows with no branch or branch 0 are always kept, and when a branch is
            // configured its own rows are added too. The same clause is appended to both SELECTs
            // so the two halves filter alike.
            if (EvolutionSettings.EvoBranchID != 0)
                SQLCommand += " (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne OR StkItem_iBranchID = @branchIDTwo)";
            else
                SQLCommand += " (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne)";
            // UNION rather than UNION ALL, so identical rows from the two halves collapse into
            // one.
            SQLCommand += " UNION SELECT StkItem.Code As ItemCode, StkItem.Description_1 As ItemDesc, NULL As WhseCode, NULL As WhseDesc, 0 As UseItemPricing, _etblPriceListPrices.fExclPrice, _etblPriceListPrices.fInclPrice FROM (StkItem INNER JOIN _etblPriceListPrices ON StkItem.StockLink = _etblPriceListPrices.iStockID AND _etblPriceListPrices.iWarehouseID = @itemPriceWarehouseID AND _etblPriceListPrices.iPriceListNameID = @priceListNameID) WHERE StkItem.WhseItem = @warehouseItem AND";
            if (EvolutionSettings.EvoBranchID != 0)
                SQLCommand += " (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne OR StkItem_iBranchID = @branchIDTwo)";
            else
                SQLCommand += " (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne)";
            // The ORDER BY sorts the whole union. SQL Server sorts NULL first in ascending order,
            // so for each ItemCode the item-level row (NULL WhseCode) comes before that item's
            // warehouse rows, and GetAllInventorySellingPrices relies on this order.
            SQLCommand += " ORDER BY ItemCode, WhseCode";

            Parameter aParameter = new Parameter("priceListNameID", priceListNameID, SqlDbType.Int);
            aParameterList.Add(aParameter);
            aParameter = new Parameter("warehouseItem", true, SqlDbType.Bit);
            aParameterList.Add(aParameter);
            aParameter = new Parameter("branchIDOne", 0, SqlDbType.Int);
            aParameterList.Add(aParameter);
            // branchIDTwo is bound only when the SQL text above references it, which keeps
            // parameters and placeholders in step.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                aParameter = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, SqlDbType.Int);
                aParameterList.Add(aParameter);
            }
            // Warehouse ID 0 is what the second SELECT matches to pick the rows it returns as
            // item-level prices.
            aParameter = new Parameter("itemPriceWarehouseID", 0, SqlDbType.Int);
            aParameterList.Add(aParameter);

            ResponseStatus aResponseStatus;
            return GetRows(SQLCommand, aParameterList, out aResponseStatus);
        }

        /// <summary>
        /// Returns one row per price list that has a price for the item at warehouse ID 0.
        /// PricesTable finds those item-level prices across all price lists. PricesTableTwo
        /// left-joins the same item's price in the requested warehouse for the same price list, so
        /// WhsePriceExcl and WhsePriceIncl are NULL where the warehouse has none. The outer inner
        /// join to _etblPriceListName drops rows with no item-level price, and rows are ordered by
        /// price list name.
        /// </summary>
        private DataTable GetInventoryItemSellingPricesData(string itemCode, string warehouseCode)
        {
            List<Parameter> aParameterList = new List<Parameter>();
            string SQLCommand = "SELECT _etblPriceListName.cName As PriceListName, _etblPriceListName.cDescription As PriceListDesc, Main.* FROM (SELECT WhseStk.WHUsePriceDefs As UseItemPricing, PricesTable.iPriceListNameID, PricesTable.fExclPrice As ItemPriceExcl, PricesTable.fInclPrice As ItemPriceIncl, PricesTableTwo.fExclPrice As WhsePriceExcl, PricesTableTwo.fInclPrice As WhsePriceIncl FROM ((((WhseStk INNER JOIN StkItem ON StkItem.StockLink = WhseStk.WHStockLink) INNER JOIN WhseMst ON WhseMst.WhseLink = WhseStk.WHWhseID) LEFT JOIN _etblPriceListPrices PricesTable ON PricesTable.iStockID = StkItem.StockLink AND PricesTable.iWarehouseID = @warehouseID) LEFT JOIN _etblPriceListPrices PricesTableTwo ON PricesTableTwo.iStockID = StkItem.StockLink AND PricesTableTwo.iWarehouseID = WhseMst.WhseLink AND PricesTableTwo.iPriceListNameID = PricesTable.iPriceListNameID) WHERE StkItem.Code = @itemCode AND WhseMst.Code = @warehouseCode) Main INNER JOIN _etblPriceListName ON _etblPriceListName.IDPriceListName = Main.iPriceListNameID ORDER BY PriceListName";
            Parameter aParameter = new Parameter("warehouseID", 0, SqlDbType.Int);
            aParameterList.Add(aParameter);
            aParameter = new Parameter("itemCode", itemCode, SqlDbType.VarChar);
            aParameterList.Add(aParameter);
            aParameter = new Parameter("warehouseCode", warehouseCode, SqlDbType.VarChar);
            aParameterList.Add(aParameter);

            ResponseStatus aResponseStatus;
            return GetRows(SQLCommand, aParameterList, out aResponseStatus);
        }
        #endregion

        #region non-sdk methods
        /// <summary>
        /// Maps an item-level row; the warehouse columns are NULL on these rows and are not read.
        /// The caller fills WarehouseSellingPrices afterwards from the rows that follow.
        /// </summary>
        private InventorySellingPriceModel GetInventorySellingPriceFromDataRow(DataRow dataRow)
        {
            InventorySellingPriceModel inventorySellingPriceModel = new InventorySellingPriceModel
            {
                InventoryItemCode = TryParseHelper.TryParseString(dataRow["ItemCode"]),
                InventoryItemDesc = TryParseHelper.TryParseString(dataRow["ItemDesc"]),
                ExclPrice = TryParseHelper.TryParseDouble(dataRow["fExclPrice"]),
                InclPrice = TryParseHelper.TryParseDouble(dataRow["fInclPrice"]),
            };
            return inventorySellingPriceModel;
        }

        /// <summary>
        /// Builds one warehouse entry and picks its price. The integer flag becomes UseItemPricing,
        /// and any non-zero value means true. When it is false, the warehouse's own price from the
        /// row is used; when it is true, the item-level price already held in inventorySellingPrice
        /// is copied. Example: with an item-level excl price of 100 and a warehouse row excl price
        /// of 120, flag 1 gives 100 and flag 0 gives 120.
        /// </summary>
        private WarehouseSellingPriceModel GetWarehouseSellingPriceFromDataRow(DataRow dataRow, InventorySellingPriceModel inventorySellingPrice)
        {
            WarehouseSellingPriceModel warehouseSellingPriceModel = new WarehouseSellingPriceModel
            {
                WarehouseCode = TryParseHelper.TryParseString(dataRow["WhseCode"]),
                WarehouseDesc = TryParseHelper.TryParseString(dataRow["WhseDesc"]),
                UseItemPricing = Convert.ToBoolean(TryParseHelper.TryParseInt(dataRow["UseItemPricing"]))
            };

            if (warehouseSellingPriceModel.UseItemPricing == false)
            {
                warehouseSellingPriceModel.ExclPrice = TryParseHelper.TryParseDouble(dataRow["fExclPrice"]);
                warehouseSellingPriceModel.InclPrice = TryParseHelper.TryParseDouble(dataRow["fInclPrice"]);
            }
            else
            {
                warehouseSellingPriceModel.ExclPrice = inventorySellingPrice.ExclPrice;
                warehouseSellingPriceModel.InclPrice = inventorySellingPrice.InclPrice;
            }

            return warehouseSellingPriceModel;
        }

        /// <summary>
        /// The item and warehouse codes come from the caller's arguments, not from the row.
        /// UseItemPricing is converted straight from the column value, so a value Convert.ToBoolean
        /// rejects throws, and GetInventoryItemSellingPrices reports that exception as its error.
        /// </summary>
        private InventoryItemSellingPriceModel GetInventoryItemSellingPriceFromDataRow(string itemCode, string warehouseCode, DataRow dataRow)
        {
            InventoryItemSellingPriceModel inventoryItemSellingPriceModel = new InventoryItemSellingPriceModel
            {
                InventoryItemCode = itemCode,
                WarehouseCode = warehouseCode,
                PriceListNameID = TryParseHelper.TryParseInt(dataRow["iPriceListNameID"]),
                PriceListName = TryParseHelper.TryParseString(dataRow["PriceListName"]),
                PriceListDesc = TryParseHelper.TryParseString(dataRow["PriceListDesc"]),
                UseItemPricing = Convert.ToBoolean(dataRow["UseItemPricing"]),
                ItemPriceExcl = TryParseHelper.TryParseDouble(dataRow["ItemPriceExcl"]),
                ItemPriceIncl = TryParseHelper.TryParseDouble(dataRow["ItemPriceIncl"]),
                WarehousePriceExcl = TryParseHelper.TryParseDouble(dataRow["WhsePriceExcl"]),
                WarehousePriceIncl = TryParseHelper.TryParseDouble(dataRow["WhsePriceIncl"]),
            };
            return inventoryItemSellingPriceModel;
        }

        /// <summary>
        /// Returns all items with their per-warehouse prices for one price list. When
        /// loadPriceListNames is true, the price list names are returned as well, and a
        /// priceListNameID of -1 is replaced by the first listed ID. Otherwise the given ID is used
        /// as it is.
        /// </summary>
        public InventorySellingPriceModels GetAllInventorySellingPrices(int priceListNameID, bool loadPriceListNames)
        {
            InventorySellingPriceModels inventorySellingPriceModels = new InventorySellingPriceModels();
            // Holds the item currently being filled. Warehouse rows attach to it until the next
            // item-level row replaces it.
            InventorySellingPriceModel inventorySellingPriceModel = new InventorySellingPriceModel();
            ResponseStatus aResponseStatus = new ResponseStatus();

            if (EvolutionSDKConnected == true)
            {
                try
                {
                    if (loadPriceListNames == true)
                    {
                        EvolutionPriceListNameTable evolutionPriceListNameTable = new EvolutionPriceListNameTable(EvolutionSettings, false);
                        PriceListNameModels priceListNameModels = evolutionPriceListNameTable.GetAllPriceListNames();
                        inventorySellingPriceModels.PriceListNameList = priceListNameModels.PriceListNameModelList;

                        // Example: -1 with lists of IDs 3 and 5 queries list 3. With no lists at
                        // all, -1 is kept and the query runs with it.
                        if ((priceListNameID == -1) && (priceListNameModels.PriceListNameModelList.Count > 0))
                            priceListNameID = priceListNameModels.PriceListNameModelList[0].ID;
                    }

                    DataTable dataTable = GetAllSellingPricesData(priceListNameID);
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                // A row with an empty warehouse code is an item-level row and
                                // starts a new item. A warehouse row is attached only when its
                                // item code matches the current item, ignoring case and
                                // surrounding spaces. Warehouse rows of an item that has no
                                // item-level row are therefore added to no item.
                                if (TryParseHelper.TryParseString(dataRow["WhseCode"]).Length == 0)
                                {
                                    inventorySellingPriceModel = GetInventorySellingPriceFromDataRow(dataRow);
                                    inventorySellingPriceModels.InventorySellingPriceList.Add(inventorySellingPriceModel);
                                }
                                else if (TryParseHelper.TryParseString(dataRow["ItemCode"]).Trim().ToLower() == inventorySellingPriceModel.InventoryItemCode.Trim().ToLower())
                                    inventorySellingPriceModel.WarehouseSellingPrices.Add(GetWarehouseSellingPriceFromDataRow(dataRow, inventorySellingPriceModel));
                            }
                        }
                        else
                            aResponseStatus.ResponseError = NO_SELLING_PRICES_ERROR;
                    }
                    else
                        aResponseStatus.ResponseError = NO_SELLING_PRICES_ERROR;
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError += "Error loading Inventory Selling Prices: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;

            // Success is judged only by whether any error text was recorded on the paths above.
            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            inventorySellingPriceModels.Response = aResponseStatus;
            return inventorySellingPriceModels;
        }

        /// <summary>
        /// Returns every price list's prices for one item in one warehouse, one model per query
        /// row, in price list name order.
        /// </summary>
        public InventoryItemSellingPriceModels GetInventoryItemSellingPrices(string itemCode, string warehouseCode)
        {
            InventoryItemSellingPriceModels inventoryItemSellingPriceModels = new InventoryItemSellingPriceModels();
            ResponseStatus aResponseStatus = new ResponseStatus();

            if (EvolutionSDKConnected == true)
            {
                try
                {
                    DataTable dataTable = GetInventoryItemSellingPricesData(itemCode, warehouseCode);
                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                inventoryItemSellingPriceModels.InventoryItemSellingPrices.Add(GetInventoryItemSellingPriceFromDataRow(itemCode, warehouseCode, dataRow));
                            }
                        }
                        else
                            aResponseStatus.ResponseError = NO_SELLING_PRICES_ERROR;
                    }
                    else
                        aResponseStatus.ResponseError = NO_SELLING_PRICES_ERROR;
                }
                catch (Exception ex)
                {
                    aResponseStatus.ResponseError += "Error loading Inventory Item Selling Prices: " + ex.Message;
                }
            }
            else
                aResponseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;

            aResponseStatus.RequestSuccessful = aResponseStatus.ResponseError.Length == 0;
            inventoryItemSellingPriceModels.Response = aResponseStatus;
            return inventoryItemSellingPriceModels;
        }
        #endregion
    }
}
