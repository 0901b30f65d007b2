/*
 * Serves room (item) lookups: every item, one item by code, rooms free for a date range with
 * branch, gender and text filters, and a merged list of booked room codes across all Property data
 * sets. Each data-set-specific action builds an ItemTable for the resolved data set and returns
 * what it produces unchanged. Any error after the data set checks therefore reaches the caller
 * inside the object that ItemTable returns. Dates travel in the route as eight-digit
 * year-month-day strings.
 */
using SeldeMex.Property;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Http;

namespace ObroFen.ControllersProperty
{
    /// <summary>
    /// Controller for room (item) lookups; every action resolves the data set from its code first
    /// and reports a missing or non-Zalvovia data set in the returned object's Response rather than
    /// as an HTTP error.
    /// </summary>
    [RoutePrefix("api/items")]
    [Authorize]
    public class ItemController : ApiController
    {
        /// <summary>
        /// communalFilter is cast straight to EnumItemCommunalFilter. C# accepts any int in such a
        /// cast, so an undefined number reaches ItemTable unchanged.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{gridItemsOnly:bool}/{communalFilter:int}/{loadActiveLeases:bool}")]
        public Items Get(string dataSetCode, bool gridItemsOnly, int communalFilter, bool loadActiveLeases)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Starts as an empty collection so that the two failure branches can return it with
            // only Response set.
            Items records = new Items();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    ItemTable itemTable = new ItemTable(zalvoviaDataSet);
                    records = itemTable.GetAllItems(gridItemsOnly,(EnumItemCommunalFilter)communalFilter, loadActiveLeases);
                }
                else
                {
                    records.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                records.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return records;
        }
        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public Item Get(string dataSetCode, string code)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // The route places no constraint on code, so any segment string is passed to
            // GetItemByCode as it stands.
            Item record = new Item();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    ItemTable itemTable = new ItemTable(zalvoviaDataSet);
                    record = itemTable.GetItemByCode(code);
                }
                else
                {
                    record.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                record.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return record;
        }
        [HttpGet]
        [ActionName("GetAvailableItems")]
        [Route("GetAvailableItems/{dataSetCode}/{dateStart}/{dateEnd}/{branchFilter:int}/{genderAllowed:int}/{textFilterType:int}/{textFilterValue}")]
        public AvailableItems GetAvailableItems(string dataSetCode, string dateStart, string dateEnd, int branchFilter, int genderAllowed, int textFilterType, string textFilterValue)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            AvailableItems records = new AvailableItems();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // ParseExact throws FormatException on any string that isn't eight digits in
                    // year, month, day order.
                    DateTime bookingStart = DateTime.ParseExact(dateStart, "yyyyMMdd", CultureInfo.InvariantCulture);
                    DateTime bookingEnd = DateTime.ParseExact(dateEnd, "yyyyMMdd", CultureInfo.InvariantCulture);

                    // A route segment can't be empty, so callers send the literal "none" to mean
                    // no text filter. For example, a URL ending in /0/none reaches the query with
                    // textFilterType 0 and an empty textFilterValue.
                    if (textFilterValue == "none")
                    {
                        textFilterValue = "";
                    }

                    ItemTable itemTable = new ItemTable(zalvoviaDataSet);
                    // genderAllowed and textFilterType are cast to their enums with no range
                    // check. branchFilter is passed through as a plain int.
                    records = itemTable.GetAvailableItems(bookingStart, bookingEnd, branchFilter, (EnumGenderAllowedFilter)genderAllowed, (EnumAvailableItemTextFilterType)textFilterType, textFilterValue);
                }
                else
                {
                    records.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                records.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return records;
        }

        /// <summary>
        /// Gathers unavailable room codes across every Property data set, with no data set code in
        /// the route and no UsesZalvovia check.
        /// </summary>
        [HttpGet]
        [ActionName("GetUnavailableItemsAllDS")]
        [Route("GetUnavailableItemsAllDS/{dateStart}/{dateEnd}")]
        public List<string> GetUnavailableItemsAllDS(string dateStart, string dateEnd)
        {
            // The list stays empty, and is returned empty, when there are no Property data sets or
            // when none of them has a booked room.
            List<string> allItemCodes = new List<string>();
            List<ZalvoviaDataSet> zalvoviaDataSetRecords = ControllerHelper.GetAllZalvoviaDataSets(EnumZalvoviaClient.Property);

            if (zalvoviaDataSetRecords.Count > 0)
            {
                // The dates are parsed only once at least one data set exists. With no data sets,
                // even malformed date strings return an empty list instead of throwing.
                DateTime bookingStart = DateTime.ParseExact(dateStart, "yyyyMMdd", CultureInfo.InvariantCulture);
                DateTime bookingEnd = DateTime.ParseExact(dateEnd, "yyyyMMdd", CultureInfo.InvariantCulture);

                foreach (ZalvoviaDataSet zalvoviaDataSetRecord in zalvoviaDataSetRecords)
                {
                    // Each data set is queried on its own and its codes are appended. A code that
                    // is booked in two data sets therefore appears twice.
                    ItemTable itemTable = new ItemTable(zalvoviaDataSetRecord);
                    List<string> allDataSetItemCodes = itemTable.GetUnavailableItemCodes(bookingStart, bookingEnd);

                    if (allDataSetItemCodes.Count > 0)
                    {
                        allItemCodes.AddRange(allDataSetItemCodes);
                    }
                }
            }

            if (allItemCodes.Count > 0)
            {
                // Sort uses the default string comparer, which follows the current culture. The
                // result is ordered but not de-duplicated.
                allItemCodes.Sort();
            }

            return allItemCodes;
        }
    }
}
