/*
 * Reads inventory items and per-warehouse stock from the Evolution database and maps them into
 * InventoryModel and InventoryStockModel collections, each carrying a ResponseStatus.
 * GetAllInventoryItems and GetAllInventoryStockLevels build parameterised SQL in private helpers,
 * run it through the inherited GetRows, and convert each DataRow. GetInventoryItemByCode instead
 * loads one item through the SDK's InventoryItem object. Every public method first checks the
 * inherited EvolutionSDKConnected flag and reports failures in ResponseStatus rather than
 * throwing. The price-list ID given to GetAllInventoryItems decides both the query's shape and
 * which columns the row mapper reads.
 */
using ObveTia.Classes;
using SeldeMex.General;
using System;
using System.Data;
using System.Collections.Generic;

namespace EvolutionDBContext.Classes
{
    public class EvolutionInventoryTable : EvolutionTable
    {
        #region Constants

        /// <summary>
        /// Used both when the query returns no table and when it returns zero rows, so the message
        /// alone does not tell the two cases apart.
        /// </summary>
        private const string NO_INVENTORY_ITEMS_FOUND = "No inventory items found.";
        private const string NO_INVENTORY_STOCK_FOUND = "No inventory stock levels found";

        #endregion

        #region Constructors

        /// <summary>
        /// Adds nothing to the base; EvolutionSDKConnected and EvolutionSettings, read by the
        /// methods below, are inherited.
        /// </summary>
        public EvolutionInventoryTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        { 

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps an SDK inventory item rather than a DataRow, so no barcode, quantities or price are
        /// set. Blocked and Physical are the inverses of Active and IsServiceItem, and AllowTax is
        /// always true.
        /// </summary>
        private InventoryModel GetInstance(Pastel.Evolution.InventoryItem evolutionInventoryItem)
        {
            InventoryModel record = new InventoryModel()
            {
                Code = evolutionInventoryItem.Code,
                Description = evolutionInventoryItem.Description,
                AllowTax = true,
                Blocked = !evolutionInventoryItem.Active,
                Physical = !evolutionInventoryItem.IsServiceItem,
                SerialItem = evolutionInventoryItem.IsSerialTracked,
                EvoWarehouseTracked = evolutionInventoryItem.IsWarehouseTracked
            };

            // An item with no group keeps Category at the model's default instead of failing on
            // Group.Code.
            if(evolutionInventoryItem.Group != null)
            {
                record.Category = evolutionInventoryItem.Group.Code;
            }

            return record;
        }

        /// <summary>
        /// Column names here must match the aliases selected in GetInventoryList. UseItemPricing,
        /// ItemInclPrice and WhseInclPrice exist only when a price list ID was given, so
        /// loadDefaultSellingPrice must be false whenever the query left them out, or the DataRow
        /// indexer throws for a missing column.
        /// </summary>
        private InventoryModel GetInstanceFromDataRow(System.Data.DataRow dataRow, bool loadDefaultSellingPrice)
        {
            InventoryModel record = new InventoryModel()
            {
                Code = SeldeMex.General.TryParseHelper.TryParseString(dataRow["Code"]),
                Description = SeldeMex.General.TryParseHelper.TryParseString(dataRow["Description_1"]),
                Barcode = SeldeMex.General.TryParseHelper.TryParseString(dataRow["Bar_Code"]),
                AllowTax = true,
                Blocked = !SeldeMex.General.TryParseHelper.TryParseBool(dataRow["ItemActive"]),
                Physical = !SeldeMex.General.TryParseHelper.TryParseBool(dataRow["ServiceItem"]),
                Category = SeldeMex.General.TryParseHelper.TryParseString(dataRow["ItemGroup"]),
                SerialItem = SeldeMex.General.TryParseHelper.TryParseBool(dataRow["SerialItem"]),
                EvoWarehouseTracked = SeldeMex.General.TryParseHelper.TryParseBool(dataRow["WhseItem"])
            };

            // Quantities are read only for items that are both warehouse tracked and not service
            // items. For any other item the three Evo quantity fields keep the model's defaults,
            // even though the row carries values.
            if (record.EvoWarehouseTracked && record.Physical)
            {
                record.EvoQtyOnHand = SeldeMex.General.TryParseHelper.TryParseDouble(dataRow["WHQtyOnHand"]);
                record.EvoQtyOnPurchaseOrder = SeldeMex.General.TryParseHelper.TryParseDouble(dataRow["WHQtyOnPO"]);
                record.EvoQtyOnSalesOrder = SeldeMex.General.TryParseHelper.TryParseDouble(dataRow["WHQtyOnSO"]);
            }

            if(loadDefaultSellingPrice)
            {
                // UseItemPricing is the warehouse row's WHUsePriceDefs flag. When it is set, the
                // price comes from the PricesTblTwo join, the row for warehouse ID 0. Otherwise it
                // comes from PricesTbl, the row for the queried warehouse.
                if (SeldeMex.General.TryParseHelper.TryParseBool(dataRow["UseItemPricing"]))
                {
                    record.EvoDefaultInclSellingPrice = SeldeMex.General.TryParseHelper.TryParseDouble(dataRow["ItemInclPrice"]);
                }
                else
                {
                    record.EvoDefaultInclSellingPrice = SeldeMex.General.TryParseHelper.TryParseDouble(dataRow["WhseInclPrice"]);
                }
            }

            return record;
        }

        /// <summary>
        /// Builds the item query for one warehouse, matched by code without regard to case. A
        /// defaultPriceListNameID of -1 leaves out the price columns and joins; any other value
        /// adds two joins to _etblPriceListPrices for that list. Rows are ordered by item code, and
        /// the out status from GetRows is not passed back to the caller.
        /// </summary>
        private DataTable GetInventoryList(string warehouseFilter, int defaultPriceListNameID)
        {
            List<Parameter> paramList = new List<Parameter>();
            string query = "SELECT StkItem.Code, StkItem.Description_1, StkItem.Bar_Code, StkItem.ItemActive, StkItem.ServiceItem, StkItem.ItemGroup, StkItem.SerialItem, StkItem.StkItem_iBranchID, StkItem.WhseItem, WHseStk.WHQtyOnHand, WHseStk.WHQtyOnPO, WHseStk.WHQtyOnSO";

            // The number of opening parentheses must equal the number of joins, since each join
            // clause below ends with a closing one: four with the two price joins, two without.
            if(defaultPriceListNameID != -1)
            {
                query += ", WHseStk.WHUsePriceDefs As UseItemPricing, PricesTbl.fInclPrice As WhseInclPrice, PricesTblTwo.fInclPrice As ItemInclPrice FROM ((((";
            }
            else
            {
                query += " FROM ((";
            }

            // Inner joins keep only items that have a stock row in a warehouse present in WhseMst.
            query += "StkItem INNER JOIN WhseStk ON StkItem.StockLink = WHseStk.WHStockLink) INNER JOIN WhseMst ON WhseMst.WhseLink = WhseStk.WHWhseID)";

            if (defaultPriceListNameID != -1)
            {
                // Both price joins are LEFT JOINs, so items without a price row still appear, with
                // null price columns. The first matches the row's own warehouse; the second
                // matches @warehouseID, which is always bound to 0.
                query += " LEFT JOIN _etblPriceListPrices PricesTbl ON PricesTbl.iStockID = StkItem.StockLink AND PricesTbl.iWarehouseID = WhseStk.WHWhseID AND PricesTbl.iPriceListNameID = @priceListNameID) LEFT JOIN _etblPriceListPrices PricesTblTwo ON PricesTblTwo.iStockID = StkItem.StockLink AND PricesTblTwo.iWarehouseID = @warehouseID AND PricesTblTwo.iPriceListNameID = @priceListNameID)";
            }

            // The warehouseCode parameter is lowercased before binding, so comparing it with
            // LOWER(WhseMst.Code) matches any casing; for example, a filter of "Main" matches the
            // code "MAIN".
            query += " WHERE LOWER(WhseMst.Code) = @warehouseCode";
                     
            // Items with no branch or branch 0 are always included. When EvoBranchID is set, that
            // branch is added too; for example, EvoBranchID 3 returns items with branch NULL, 0 or
            // 3. branchIDTwo is bound only in that same case, so the two checks must stay in step.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " AND (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne OR StkItem_iBranchID = @branchIDTwo) ORDER BY StkItem.Code";
            }
            else
            {
                query += " AND (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne) ORDER BY StkItem.Code";
            }

            // A null warehouseFilter throws here; GetAllInventoryItems catches the exception and
            // reports it as a load error.
            Parameter warehouseCodeParam = new Parameter("warehouseCode", warehouseFilter.ToLower(), System.Data.SqlDbType.VarChar);
            paramList.Add(warehouseCodeParam);

            Parameter branchIDOneParam = new Parameter("branchIDOne", 0, System.Data.SqlDbType.Int);
            paramList.Add(branchIDOneParam);

            if (defaultPriceListNameID != -1)
            {
                Parameter priceListNameIDParam = new Parameter("priceListNameID", defaultPriceListNameID, System.Data.SqlDbType.Int);
                paramList.Add(priceListNameIDParam);

                // Binds the second price join to warehouse ID 0, whatever warehouse is being
                // queried.
                Parameter warehouseIDParam = new Parameter("warehouseID", 0, System.Data.SqlDbType.Int);
                paramList.Add(warehouseIDParam);
            }

            if (EvolutionSettings.EvoBranchID != 0)
            {
                Parameter branchIDTwoParam = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, System.Data.SqlDbType.Int);
                paramList.Add(branchIDTwoParam);
            }

            ResponseStatus rs;
            return GetRows(query, paramList, out rs);
        }

        /// <summary>
        /// Returns one row per item and warehouse pair, for every warehouse-tracked non-service
        /// item across all warehouses. The ORDER BY on item code and then warehouse code lets
        /// GetAllInventoryStockLevels group consecutive rows into one model per item.
        /// </summary>
        private DataTable GetAllInventoryStockLevelData()
        {
            List<Parameter> paramList = new List<Parameter>();
            // Get all items that are warehouse tracked & are not service items, get ALL item warehouse records
            string query = "SELECT StkItem.Code As ItemCode, StkItem.Description_1, WhseMst.Code As WhseCode, WhseMst.Name As WhseDesc, WHseStk.WHQtyOnHand, WHseStk.WHQtyOnPO, WHseStk.WHQtyOnSO FROM ((StkItem INNER JOIN WhseStk ON StkItem.StockLink = WHseStk.WHStockLink) INNER JOIN WhseMst ON WhseMst.WhseLink = WhseStk.WHWhseID) WHERE StkItem.WhseItem = @warehouseItem AND StkItem.ServiceItem = @serviceItem";

            // Same branch rule as GetInventoryList: branch NULL and 0 always, plus EvoBranchID
            // when it is non-zero.
            if (EvolutionSettings.EvoBranchID != 0)
            {
                query += " AND (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne OR StkItem_iBranchID = @branchIDTwo) ORDER BY StkItem.Code, WhseMst.Code";
            }
            else
            {
                query += " AND (StkItem_iBranchID IS NULL OR StkItem_iBranchID = @branchIDOne) ORDER BY StkItem.Code, WhseMst.Code";
            }

            // Bound as bits, so the WHERE clause keeps rows with WhseItem true and ServiceItem
            // false.
            Parameter warehouseItemParam = new Parameter("warehouseItem", true, System.Data.SqlDbType.Bit);
            paramList.Add(warehouseItemParam);

            Parameter serviceItemParam = new Parameter("serviceItem", false, System.Data.SqlDbType.Bit);
            paramList.Add(serviceItemParam);

            Parameter branchIDOneParam = new Parameter("branchIDOne", 0, System.Data.SqlDbType.Int);
            paramList.Add(branchIDOneParam);

            if (EvolutionSettings.EvoBranchID != 0)
            {
                Parameter branchIDTwoParam = new Parameter("branchIDTwo", EvolutionSettings.EvoBranchID, System.Data.SqlDbType.Int);
                paramList.Add(branchIDTwoParam);
            }

            ResponseStatus rs;
            return GetRows(query, paramList, out rs);
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Loads all items in one warehouse. A defaultPriceListNameID of -1 skips pricing; any
        /// other value loads each item's default inclusive selling price from that list.
        /// loadWarehouses also copies the full warehouse list into the result. An empty result
        /// carries NO_INVENTORY_ITEMS_FOUND.
        /// </summary>
        public InventoryModels GetAllInventoryItems(string warehouseFilter, bool loadWarehouses, int defaultPriceListNameID)
        {
            InventoryModels records = new InventoryModels();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    InventoryModel record;

                    DataTable dataTable = GetInventoryList(warehouseFilter, defaultPriceListNameID);

                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            // Warehouses are loaded through a new EvolutionWarehouseTable created
                            // with connectSDK false, and only when at least one item row came
                            // back. Only its list is copied; its Response is not.
                            if(loadWarehouses)
                            {
                                EvolutionWarehouseTable evoWarehouseTable = new EvolutionWarehouseTable(EvolutionSettings, false);
                                MultiStoreModels whseRecords = evoWarehouseTable.GetAllWarehouses();
                                records.MultiStoreModelList = whseRecords.MultiStoreModelList;
                            }

                            foreach (System.Data.DataRow row in dataTable.Rows)
                            {
                                // The flag must follow the same -1 rule as GetInventoryList, so
                                // the mapper reads price columns only when the query selected
                                // them.
                                record = GetInstanceFromDataRow(row, ((defaultPriceListNameID == -1) ? false : true));
                                
                                records.InventoryModelList.Add(record);
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = NO_INVENTORY_ITEMS_FOUND;
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = NO_INVENTORY_ITEMS_FOUND;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError += "Error loading inventory items: " + ex.Message;
                }
            }
            else
            {
                // When not connected, no query runs; the message is the inherited prefix constant
                // followed by the base's connection error text.
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            // Success is derived only from the error text: an empty string means success, so any
            // path that sets ResponseError marks the request as failed.
            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            records.Response = responseStatus;
            return records;
        }
        
        /// <summary>
        /// Loads a single item through the SDK by code instead of SQL, so no quantities, barcode or
        /// price are filled. If the SDK constructor throws, the exception message becomes the error
        /// and the returned model is the empty one created first.
        /// </summary>
        public InventoryModel GetInventoryItemByCode(string code)
        {
            InventoryModel record = new InventoryModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    Pastel.Evolution.InventoryItem evolutionInventoryItem = new Pastel.Evolution.InventoryItem(code);
                    record = GetInstance(evolutionInventoryItem);
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = "Error loading inventory item: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            record.Response = responseStatus;
            return record;
        }

        /// <summary>
        /// Groups stock rows per item: each item gets one InventoryStockModel whose WarehouseStock
        /// holds one entry per warehouse row. The grouping is correct only because the rows arrive
        /// sorted by item code.
        /// </summary>
        public InventoryStockModels GetAllInventoryStockLevels()
        {
            InventoryStockModels records = new InventoryStockModels();
            // A placeholder that is never added to the result, since only models created when the
            // item code changes are added. After the first row, it holds the item whose rows are
            // being read.
            InventoryStockModel record = new InventoryStockModel();
            ResponseStatus responseStatus = new ResponseStatus();

            if (EvolutionSDKConnected)
            {
                try
                {
                    string itemCode;
                    bool addToCollection;

                    DataTable dataTable = GetAllInventoryStockLevelData();

                    if (dataTable != null)
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            foreach (System.Data.DataRow row in dataTable.Rows)
                            {
                                itemCode = SeldeMex.General.TryParseHelper.TryParseString(row["ItemCode"]);
                                addToCollection = false;

                                // A change of item code starts a new model. For example, rows
                                // A/W1, A/W2, B/W1 give two models: A with two warehouse entries
                                // and B with one. Unsorted rows such as A, B, A would give A two
                                // separate models.
                                if(record.InventoryItemCode != itemCode)
                                {
                                    record = new InventoryStockModel()
                                    {
                                        InventoryItemCode = itemCode,
                                        InventoryItemDesc = SeldeMex.General.TryParseHelper.TryParseString(row["Description_1"])
                                    };

                                    addToCollection = true;
                                }
                                
                                record.WarehouseStock.Add(new WarehouseStockModel()
                                {
                                    WarehouseCode = SeldeMex.General.TryParseHelper.TryParseString(row["WhseCode"]),
                                    WarehouseDesc = SeldeMex.General.TryParseHelper.TryParseString(row["WhseDesc"]),
                                    QtyOnHand = SeldeMex.General.TryParseHelper.TryParseDouble(row["WHQtyOnHand"]),
                                    QtyOnPurchaseOrder = SeldeMex.General.TryParseHelper.TryParseDouble(row["WHQtyOnPO"]),
                                    QtyOnSalesOrder = SeldeMex.General.TryParseHelper.TryParseDouble(row["WHQtyOnSO"])
                                });

                                // The model is added when it is first created. Later rows for the
                                // same code append to its WarehouseStock through the same
                                // reference, so they still show up in the list.
                                if(addToCollection)
                                {
                                    records.InventoryStockModelList.Add(record);
                                }                                                                
                            }
                        }
                        else
                        {
                            responseStatus.ResponseError = NO_INVENTORY_STOCK_FOUND;
                        }
                    }
                    else
                    {
                        responseStatus.ResponseError = NO_INVENTORY_STOCK_FOUND;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError += "Error loading inventory stock levels: " + ex.Message;
                }
            }
            else
            {
                responseStatus.ResponseError = EVOLUTION_SDK_CONNECTION_ERROR + EvolutionSDKConnectionError;
            }

            responseStatus.RequestSuccessful = (responseStatus.ResponseError.Length == 0);
            records.Response = responseStatus;
            return records;
        }

        #endregion
    }
}
