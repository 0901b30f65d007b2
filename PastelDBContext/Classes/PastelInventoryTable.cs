/*
 * Reads inventory items through InventoryList and Inventory and maps them to InventoryModel
 * objects, either as a list for one store or as a single item by code. GetAllInventoryItems keeps
 * only items with exactly one inventory link to the requested store, and can also attach the
 * multi-store list. GetInventoryItemByCode confirms that the item found has the requested code.
 * Both methods check CompanyConnected and catch load exceptions. Both report through a
 * ResponseStatus that succeeds only when no error text was set.
 */
using Zalvovia.NovPasSDK;
using ObveTia.Classes;
using System;
using System.Collections.Generic;

namespace PastelDBContext.Classes
{
    public class PastelInventoryTable : PastelTable
    {
        public PastelInventoryTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected) { }

        /// <summary>
        /// Copies fields without trimming, unlike the customer mapping; Unit maps to UnitSize and
        /// PurchasesTaxType to PurchTaxType.
        /// </summary>
        private InventoryModel GetInstance(Inventory pastelInventory)
        {
            return new InventoryModel()
            {
                Code = pastelInventory.Code,
                Description = pastelInventory.Description,
                Category = pastelInventory.Category,
                Barcode = pastelInventory.Barcode,
                DiscountType = pastelInventory.DiscountType,
                Blocked = pastelInventory.Blocked,
                Fixed = pastelInventory.Fixed,
                ShowQty = pastelInventory.ShowQty,
                Physical = pastelInventory.Physical,
                UnitSize = pastelInventory.Unit,
                SalesTaxType = pastelInventory.SalesTaxType,
                PurchTaxType = pastelInventory.PurchasesTaxType,
                AllowTax = pastelInventory.AllowTax,
                SalesCommission = pastelInventory.SalesCommission,
                SerialItem = pastelInventory.SerialItem
            };
        }

        /// <summary>
        /// An empty inventory, or a null link list, gives a successful response with no items.
        /// </summary>
        public InventoryModels GetAllInventoryItems(string multiStoreFilter, bool loadMultiStores)
        {
            List<InventoryLink> inventoryLinkList = null;
            InventoryModels inventoryModels = new InventoryModels();
            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected == true)
            {
                try
                {
                    InventoryList inventoryList = new InventoryList(CompanyManager.CurrentCompany);
                    inventoryList.LoadAll();
                    if (inventoryList.Count > 0)
                    {
                        // Links for all stores are loaded once and then searched for each item.
                        inventoryLinkList = new InventoryLinkList(CompanyManager.CurrentCompany).InventoryLinks;
                        if (loadMultiStores == true)
                        {
                            // Multi-stores are loaded only when the inventory has items.
                            PastelMultiStoreTable pastelMultiStoreTable = new PastelMultiStoreTable(CompanyDataPath, true);
                            MultiStoreModels multiStoreModels = pastelMultiStoreTable.GetAllMultiStores();
                            inventoryModels.MultiStoreModelList = multiStoreModels.MultiStoreModelList;
                        }
                        if (inventoryLinkList != null)
                        {
                            foreach (Inventory pastelInventoryItem in inventoryList)
                            {
                                // Links are matched by item code and store code, both trimmed and
                                // compared lower-cased; for example, filter " main " matches store
                                // code MAIN.
                                var invLinksFound = inventoryLinkList.FindAll(c => c.ItemCode.Trim().ToLower() == pastelInventoryItem.Code.Trim().ToLower() && c.StoreCode.Trim().ToLower() == multiStoreFilter.Trim().ToLower());
                                if (invLinksFound != null)
                                {
                                    // An item is listed only when exactly one link matches. Items
                                    // with no link, or with duplicate links for that store, are
                                    // left out.
                                    if (invLinksFound.Count == 1)
                                    {
                                        InventoryModel inventoryModel = GetInstance(pastelInventoryItem);
                                        inventoryModels.InventoryModelList.Add(inventoryModel);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error loading inventory items: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = CompanyError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            inventoryModels.Response = response;
            return inventoryModels;
        }

        /// <summary>
        /// On failure, the caller gets an empty InventoryModel carrying the error Response, not
        /// null.
        /// </summary>
        public InventoryModel GetInventoryItemByCode(string code)
        {
            InventoryModel inventoryModel = new InventoryModel();
            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected == true)
            {
                try
                {
                    Inventory pastelInventory = Inventory.GetInventoryByCode(code);
                    if (pastelInventory != null)
                    {
                        // The lookup result counts only when its code equals the requested one,
                        // trimmed and ignoring case; any other item is reported as not found.
                        if (pastelInventory.Code.Trim().ToLower() == code.Trim().ToLower())
                        {
                            inventoryModel = GetInstance(pastelInventory);
                        }
                        else
                        {
                            response.ResponseError = $"Inventory item with code '{code}' not found.";
                        }
                    }
                    else
                    {
                        response.ResponseError = $"Inventory item with code '{code}' not found.";
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = $"Error loading inventory item: {ex.Message}";
                }
            }
            else
            {
                response.ResponseError = CompanyError;
            }
            response.RequestSuccessful = response.ResponseError.Length == 0;
            inventoryModel.Response = response;
            return inventoryModel;
        }
    }
}
