/*
 * Reads unit records from the Item table into Item models. Each public method builds a SQL string
 * and a parameter list with a pair of private builders, runs them through the base class's
 * GetRows, and maps each returned row with GetInstanceFromRow. The two builders for a call take
 * the same filter arguments and must add the same placeholders under the same conditions, because
 * each optional filter adds both a clause and its parameter. Availability is worked out in SQL by
 * excluding items whose bookings overlap a date range. Active lease details are attached
 * afterwards through a BookingTable that shares this table's DataSet.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Data;
using System.Collections.Generic;

namespace SeldeMex.Property
{
    /// <summary>
    /// Gets query execution (GetRows) and the DataSet from ZalvoviaTable; the constructors only
    /// forward their argument to the base.
    /// </summary>
    public class ItemTable : ZalvoviaTable
    {
        public ItemTable(string dataSetCode) : base(dataSetCode) { }
        public ItemTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet) { }

        #region Private Methods

        /// <summary>
        /// Maps one result row to an Item. The flag picks which extra columns are read. True reads
        /// City and GenderAllowed, which only the available-items query returns alongside I.*.
        /// False reads CategoryName from the SnagListPropertyCategories join. Passing the wrong
        /// flag for a query asks the row for a column it lacks, and DataRow's indexer throws for an
        /// unknown column name.
        /// </summary>
        private Item GetInstanceFromRow(DataRow row, bool availableItem = false)
        {
            Item item = new Item()
            {
                Code = TryParseHelper.TryParseString(row["Code"]),
                Description = TryParseHelper.TryParseString(row["Description"]),
                BranchColor = TryParseHelper.TryParseInt(row["Branch"]),
                ItemType = TryParseHelper.TryParseString(row["Type"]),
                ShowOnGrid = TryParseHelper.TryParseBool(row["ShowOnGrid"]),
                CommunalType = TryParseHelper.TryParseInt(row["CommunalType"]),
                SnagListPropertyCategory = TryParseHelper.TryParseInt(row["SnagListPropertyCategoryID"])
            };

            if (availableItem)
            {
                item.BranchCity = TryParseHelper.TryParseString(row["City"]);
                item.GenderAllowed = TryParseHelper.TryParseInt(row["GenderAllowed"]);
            }
            else
                item.SnagListPropertyCategoryName = TryParseHelper.TryParseString(row["CategoryName"]);

            return item;
        }

        private string ConstructGetAllQuery(bool gridItemsOnly, EnumItemCommunalFilter communalFilter)
        {
            var query = "SELECT I.*, SNPC.CategoryName FROM Item I LEFT JOIN SnagListPropertyCategories SNPC ON I.SnagListPropertyCategoryID = SNPC.ID";
            // Records whether a WHERE has been written, so the communal clause starts with AND
            // instead of a second WHERE.
            var qClauseSet = false;

            if (gridItemsOnly)
            {
                query += " WHERE I.ShowOnGrid = @gridValue";
                qClauseSet = true;
            }

            if (communalFilter != EnumItemCommunalFilter.Everything)
            {
                if (qClauseSet)
                    query += " AND ";
                else
                    query += " WHERE ";

                // Filters other than Everything and CommunalOnly compare against one value.
                // CommunalOnly needs two values, joined by OR in parentheses so that the pair
                // stays grouped when the grid condition comes before it.
                if (communalFilter != EnumItemCommunalFilter.CommunalOnly)
                    query += "I.CommunalType = @communalType";
                else
                    query += "(I.CommunalType = @communalTypeOne OR I.CommunalType = @communalTypeTwo)";
            }

            // ORDER BY must follow every WHERE condition, so it is appended last.
            query += " ORDER BY I.Code";
            return query;
        }

        /// <summary>
        /// Supplies values for the placeholders ConstructGetAllQuery writes. Each branch here
        /// mirrors a branch there, so adding or changing a filter in one needs the same change in
        /// the other.
        /// </summary>
        private List<Parameter> ConstructGetAllParameters(bool gridItemsOnly, EnumItemCommunalFilter communalFilter)
        {
            var parameterList = new List<Parameter>();

            if (gridItemsOnly)
            {
                var gridParameter = new Parameter("@gridValue", true, SqlDbType.Bit);
                parameterList.Add(gridParameter);
            }

            switch (communalFilter)
            {
                case EnumItemCommunalFilter.Everything:
                    break;
                // Binds 0 and -1 to @communalTypeOne and @communalTypeTwo, so a CommunalType
                // holding either value matches.
                case EnumItemCommunalFilter.CommunalOnly:
                    var commParamOne = new Parameter("@communalTypeOne", 0, SqlDbType.Int);
                    parameterList.Add(commParamOne);
                    var commParamTwo = new Parameter("@communalTypeTwo", -1, SqlDbType.Int);
                    parameterList.Add(commParamTwo);
                    break;
                default:
                    // Maps each single-value filter to a stored CommunalType: CommunalOnly2016 to
                    // 0, CommunalOnly2015e to -1 and Regular to -2. An enum value not listed here
                    // keeps the starting value of 0.
                    var dbValue = 0;
                    switch (communalFilter)
                    {
                        case EnumItemCommunalFilter.CommunalOnly2016:
                            dbValue = 0;
                            break;
                        case EnumItemCommunalFilter.CommunalOnly2015e:
                            dbValue = -1;
                            break;
                        case EnumItemCommunalFilter.Regular:
                            dbValue = -2;
                            break;
                    }

                    var commParam = new Parameter("@communalType", dbValue, SqlDbType.Int);
                    parameterList.Add(commParam);
                    break;
            }

            return parameterList;
        }

        private string ConstructAvailableItemsQuery(int branchFilterID, EnumGenderAllowedFilter genderFilter, EnumAvailableItemTextFilterType textFilterType, string textFilterValue)
        {
            // A booking counts against an item when its status differs from @statusValue and its
            // dates overlap the period inclusively, meaning ArrivalDate <= end and DepartureDate
            // >= start. Example: for a period from the 10th to the 12th, a booking arriving on the
            // 12th and leaving on the 15th overlaps, while one leaving on the 9th does not.
            var query = "SELECT I.*, BOUT.City FROM (Item I INNER JOIN Branch BOUT ON BOUT.Colour = I.Branch) LEFT JOIN (SELECT DISTINCT I2.Code FROM ((Item I2 INNER JOIN Bookings B ON I2.Code = B.ItemCode) INNER JOIN Branch BIN ON BIN.Colour = I2.Branch) WHERE B.Status <> @statusValue AND B.ArrivalDate <= @dateEnd AND B.DepartureDate >= @dateStart AND I2.ShowOnGrid = @showOnGrid AND I2.CommunalType IN (@commTypeOne, @commTypeTwo)) Tbl ON I.Code = Tbl.Code WHERE Tbl.Code IS NULL AND I.ShowOnGrid = @showOnGrid AND I.CommunalType IN (@commTypeOne, @commTypeTwo) AND I.GenderAllowed IN (@genderAny, @genderAllowed)";
            // A branch ID of -1 means no branch filter. ConstructAvailableItemsParameters applies
            // the same test, so @branchValue is supplied exactly when this clause is added.
            if (branchFilterID != -1)
                query += " AND BOut.Id = @branchValue";

            // textFilterValue is read here whenever the filter type is not None, so it must not be
            // null in that case. Matching ignores case because the column is lowered in SQL and
            // the value is lowered when its parameter is built.
            if (textFilterType != EnumAvailableItemTextFilterType.None && textFilterValue.Length > 0)
            {
                if (textFilterType == EnumAvailableItemTextFilterType.Code)
                    query += " AND LOWER(I.Code) LIKE @textFilterValue";
                else
                    query += " AND LOWER(I.Description) LIKE @textFilterValue";
            }

            // Sorting CommunalType in descending order puts 0 before -1, and items are then
            // ordered by code within each group.
            query += " ORDER BY I.CommunalType DESC, I.Code ASC";
            return query;
        }

        /// <summary>
        /// Fills every placeholder of the availability query. The date, status, grid and communal
        /// values are shared by the inner and outer selects, so each one is added only once.
        /// </summary>
        private List<Parameter> ConstructAvailableItemsParameters(DateTime periodStart, DateTime periodEnd, int branchFilter, EnumGenderAllowedFilter genderAllowed, EnumAvailableItemTextFilterType textFilterType, string textFilterValue)
        {
            var parameterList = new List<Parameter>();

            // Only the date part of each DateTime is bound, so a time of day on either bound does
            // not narrow the period.
            var dateStart = new Parameter("@dateStart", periodStart.Date, SqlDbType.Date);
            parameterList.Add(dateStart);

            var dateEnd = new Parameter("@dateEnd", periodEnd.Date, SqlDbType.Date);
            parameterList.Add(dateEnd);

            var statusValue = new Parameter("@statusValue", "C", SqlDbType.VarChar);
            parameterList.Add(statusValue);

            var showOnGrid = new Parameter("@showOnGrid", true, SqlDbType.Bit);
            parameterList.Add(showOnGrid);

            var commTypeOne = new Parameter("@commTypeOne", 0, SqlDbType.Int);
            parameterList.Add(commTypeOne);

            var commTypeTwo = new Parameter("@commTypeTwo", -1, SqlDbType.Int);
            parameterList.Add(commTypeTwo);

            var genderAny = new Parameter("genderAny", 0, SqlDbType.Int);
            parameterList.Add(genderAny);

            // The enum's integer value is compared directly with the GenderAllowed column.
            var gender = new Parameter("genderAllowed", (int)genderAllowed, SqlDbType.Int);
            parameterList.Add(gender);

            if (branchFilter != -1)
            {
                var branch = new Parameter("@branchValue", branchFilter, SqlDbType.Int);
                parameterList.Add(branch);
            }

            // Wraps the lowered text in % wildcards to make a contains match, so 'Ab' becomes
            // '%ab%'.
            if (textFilterType != EnumAvailableItemTextFilterType.None && textFilterValue.Length > 0)
            {
                var textValue = new Parameter("@textFilterValue", "%" + textFilterValue.ToLower() + "%", SqlDbType.VarChar);
                parameterList.Add(textValue);
            }

            return parameterList;
        }

        /// <summary>
        /// Uses the same booking-overlap conditions as the subquery in the availability query, and
        /// returns the codes that query leaves out.
        /// </summary>
        private string ConstructUnavailableItemCodesQuery()
        {
            var query = "SELECT DISTINCT I.Code FROM Item I INNER JOIN Bookings B ON I.Code = B.ItemCode WHERE B.Status <> @statusValue AND B.ArrivalDate <= @dateEnd AND B.DepartureDate >= @dateStart AND I.ShowOnGrid = @showOnGrid AND I.CommunalType IN (@commTypeOne, @commTypeTwo) ORDER BY I.Code";
            return query;
        }

        /// <summary>
        /// Fills the placeholders of ConstructUnavailableItemCodesQuery, using the same values as
        /// the first six parameters of the availability query.
        /// </summary>
        private List<Parameter> ConstructUnavailableItemsParameters(DateTime periodStart, DateTime periodEnd)
        {
            var parameterList = new List<Parameter>();

            var dateStart = new Parameter("@dateStart", periodStart.Date, SqlDbType.Date);
            parameterList.Add(dateStart);

            var dateEnd = new Parameter("@dateEnd", periodEnd.Date, SqlDbType.Date);
            parameterList.Add(dateEnd);

            var statusValue = new Parameter("@statusValue", "C", SqlDbType.VarChar);
            parameterList.Add(statusValue);

            var showOnGrid = new Parameter("@showOnGrid", true, SqlDbType.Bit);
            parameterList.Add(showOnGrid);

            var commTypeOne = new Parameter("@commTypeOne", 0, SqlDbType.Int);
            parameterList.Add(commTypeOne);

            var commTypeTwo = new Parameter("@commTypeTwo", -1, SqlDbType.Int);
            parameterList.Add(commTypeTwo);

            return parameterList;
        }

        /// <summary>
        /// Attaches active lease details to the listed items from a single GetActiveLeases call,
        /// filtering its rows per item instead of querying once per item. A null or empty list does
        /// nothing, and an item with no matching row keeps its ActiveLease as it was.
        /// </summary>
        private void LoadActiveLeases(Items itemModels)
        {
            if (itemModels != null && itemModels.ItemList.Count > 0)
            {
                var bookingTable = new BookingTable(DataSet);
                var activeLeaseTable = bookingTable.GetActiveLeases("");

                if (activeLeaseTable.Rows.Count > 0)
                {
                    foreach (var item in itemModels.ItemList)
                    {
                        // A new DataView per item filters the shared table by ItemCode. Single
                        // quotes in the code are doubled so they stay inside the RowFilter string
                        // literal, and a null code is matched as an empty string.
                        var rowView = new DataView(activeLeaseTable);
                        rowView.RowFilter = "ItemCode = '" + (item.Code ?? "").Replace("'", "''") + "'";

                        if (rowView.Count > 0)
                        {
                            // Only the first matching row is used, and only when its BookingNumber
                            // is positive. A zero or negative number leaves the item without lease
                            // details.
                            var bNum = TryParseHelper.TryParseInt(rowView[0]["BookingNumber"]);
                            if (bNum > 0)
                            {
                                item.ActiveLease = new ActiveLeaseDetails()
                                {
                                    ContractID = TryParseHelper.TryParseInt(rowView[0]["ID"]),
                                    CustomerCode = TryParseHelper.TryParseString(rowView[0]["CustomerCode"]),
                                    CustomerDesc = TryParseHelper.TryParseString(rowView[0]["ClientDescription"]),
                                    ContractStart = TryParseHelper.TryParseDate(rowView[0]["DateStart"]),
                                    ContractEnd = TryParseHelper.TryParseDate(rowView[0]["DateEnd"]),
                                    ItemCode = item.Code,
                                    ItemDesc = item.Description,
                                    CurrentMonthBookingNumber = bNum,
                                    CurrentMonthBookingStatus = TryParseHelper.TryParseString(rowView[0]["Status"])
                                };
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches lease rows for one item code and copies the first row into ActiveLease. Unlike
        /// LoadActiveLeases, it does not check BookingNumber, so any returned row is used.
        /// </summary>
        private void LoadActiveLease(Item item)
        {
            var bookingTable = new BookingTable(DataSet);
            var activeLeaseTable = bookingTable.GetActiveLeases(item.Code);

            if (activeLeaseTable.Rows.Count > 0)
            {
                item.ActiveLease = new ActiveLeaseDetails()
                {
                    ContractID = TryParseHelper.TryParseInt(activeLeaseTable.Rows[0]["ID"]),
                    CustomerCode = TryParseHelper.TryParseString(activeLeaseTable.Rows[0]["CustomerCode"]),
                    CustomerDesc = TryParseHelper.TryParseString(activeLeaseTable.Rows[0]["ClientDescription"]),
                    ContractStart = TryParseHelper.TryParseDate(activeLeaseTable.Rows[0]["DateStart"]),
                    ContractEnd = TryParseHelper.TryParseDate(activeLeaseTable.Rows[0]["DateEnd"]),
                    ItemCode = item.Code,
                    ItemDesc = item.Description,
                    CurrentMonthBookingNumber = TryParseHelper.TryParseInt(activeLeaseTable.Rows[0]["BookingNumber"]),
                    CurrentMonthBookingStatus = TryParseHelper.TryParseString(activeLeaseTable.Rows[0]["Status"])
                };
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Retrieves all item records from the DB.
        /// </summary>
        public Items GetAllItems(bool gridItemsOnly, EnumItemCommunalFilter communalFilter, bool loadActiveLeases)
        {
            // Builds the query and its parameter list from the same arguments so that their
            // placeholders line up.
            string query = ConstructGetAllQuery(gridItemsOnly, communalFilter);
            var parameterList = ConstructGetAllParameters(gridItemsOnly, communalFilter);

            var items = new Items();
            DataTable table;
            ResponseStatus response;

            // With no filters the parameter list is empty, and null is passed instead.
            if (parameterList.Count > 0)
                table = GetRows(query, parameterList, out response);
            else
                table = GetRows(query, null, out response);

            // On failure the returned Items holds an empty list together with the failed response,
            // so callers must check Response to tell a failure apart from a result with no items.
            if (response.RequestSuccessful)
            {
                foreach (DataRow row in table.Rows)
                {
                    var item = GetInstanceFromRow(row);
                    items.ItemList.Add(item);
                }

                // Leases are loaded only after every row has been mapped, because LoadActiveLeases
                // works on the whole list at once.
                if (loadActiveLeases)
                    LoadActiveLeases(items);
            }

            items.Response = response;
            return items;
        }

        /// <summary>
        /// Retrieves an item record from the DB based on the provided item code.
        /// </summary>
        public Item GetItemByCode(string code)
        {
            // Uses the same join as the listing query, so GetInstanceFromRow can read CategoryName
            // with its default flag.
            string query = "SELECT I.*, SNPC.CategoryName FROM Item I LEFT JOIN SnagListPropertyCategories SNPC ON I.SnagListPropertyCategoryID = SNPC.ID WHERE I.Code = @code";
            var parameterList = new List<Parameter>();

            var codeParameter = new Parameter("code", code, SqlDbType.VarChar);
            parameterList.Add(codeParameter);

            DataTable table;
            ResponseStatus response;

            table = GetRows(query, parameterList, out response);

            var item = new Item();
            // A code that matches no unit leaves the item empty.
            if (response.RequestSuccessful && table.Rows.Count > 0)
            {
                // The lease lookup runs only for an item that was found.
                item = GetInstanceFromRow(table.Rows[0]);
                LoadActiveLease(item);
            }

            item.Response = response;
            return item;
        }

        /// <summary>
        /// Returns items with no overlapping booking in the period. Rows are mapped with the
        /// available-item flag, so City and GenderAllowed are read instead of CategoryName. No
        /// lease details are loaded here.
        /// </summary>
        public AvailableItems GetAvailableItems(DateTime periodStart, DateTime periodEnd, int branchFilter, EnumGenderAllowedFilter genderAllowed, EnumAvailableItemTextFilterType textFilterType, string textFilterValue)
        {
            var query = ConstructAvailableItemsQuery(branchFilter, genderAllowed, textFilterType, textFilterValue);
            var parameterList = ConstructAvailableItemsParameters(periodStart, periodEnd, branchFilter, genderAllowed, textFilterType, textFilterValue);

            var availableItems = new AvailableItems();
            ResponseStatus response;
            DataTable table;

            if (parameterList.Count > 0)
                table = GetRows(query, parameterList, out response);
            else
                table = GetRows(query, null, out response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in table.Rows)
                {
                    var item = GetInstanceFromRow(row, true);
                    availableItems.ItemList.Add(item);
                }
            }

            availableItems.Response = response;
            return availableItems;
        }

        /// <summary>
        /// The response is not passed back, so an empty list can mean either that no item is booked
        /// or that the query failed.
        /// </summary>
        public List<string> GetUnavailableItemCodes(DateTime periodStart, DateTime periodEnd)
        {
            var query = ConstructUnavailableItemCodesQuery();
            var parameterList = ConstructUnavailableItemsParameters(periodStart, periodEnd);

            var unavailableItemCodes = new List<string>();
            ResponseStatus response;
            DataTable table;

            if (parameterList.Count > 0)
                table = GetRows(query, parameterList, out response);
            else
                table = GetRows(query, null, out response);

            if (response.RequestSuccessful)
            {
                foreach (DataRow row in table.Rows)
                    unavailableItemCodes.Add(row["Code"].ToString());
            }

            return unavailableItemCodes;
        }
        #endregion
    }
}
