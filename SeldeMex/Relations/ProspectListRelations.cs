/*
 * Loads one page of prospects from ProspectMaster, ordered by number or by description, starting
 * either from a search value or from the last value of the previous page. Rows are then filtered
 * in memory by active state, category and up to three status values. For these checks,
 * active-state details and status links are first cached into private fields from other tables.
 * LastPage records whether the most recent load ran out of rows. A caller asks for the next page
 * by passing the last shown code or description back as lastValue.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

using ObroFenSettings.Classes;
using ObveTia.Classes;

using SeldeMex.General;

namespace SeldeMex.Relations
{
    /// <summary>
    /// Holds state between calls: LastPage and the two caches reflect the most recent LoadPaged
    /// that set them.
    /// </summary>
    public class ProspectListRelations : ZalvoviaTable
    {
        #region Private fields

        /// <summary>
        /// Null until a load with an active state filter other than All fills it; only
        /// ActiveStateFilterValid reads it, and it runs only in that case.
        /// </summary>
        private List<ProspectModel> _prospectDetailsList;
        /// <summary>
        /// Replaced on each reload and never null afterwards, since a failed read leaves an empty
        /// list.
        /// </summary>
        private List<PersonStatusValueLinkModel> _prospectStatusLinkList;
        private bool _lastPage;

        #endregion Private fields

        #region Constructors

        public ProspectListRelations(string dataSetCode) : base(dataSetCode)
        {
            _lastPage = false;
            // LoadPaged closes the connection itself before returning, on every path.
            this.KeepConnectionOpen = true;
        }

        public ProspectListRelations(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _lastPage = false;
            this.KeepConnectionOpen = true;
        }

        #endregion Constructors

        #region Private methods

        /// <summary>
        /// The model's Address and DeliveryAddress lists must already exist, since five lines are
        /// appended to each.
        /// </summary>
        private ProspectModel GetProspectInstanceFromDataRow(DataRow row)
        {
            ProspectModel instance = new ProspectModel()
            {
                Code = TryParseHelper.TryParseString(row["Number"]),
                Description = TryParseHelper.TryParseString(row["Description"]),
                Cellphone = TryParseHelper.TryParseString(row["Cellphone"]),
                Telephone = TryParseHelper.TryParseString(row["Telephone"]),
                Fax = TryParseHelper.TryParseString(row["Fax"]),
                Email = TryParseHelper.TryParseString(row["Email"]),
                Category = TryParseHelper.TryParseInt(row["Category"])
            };
            // i runs 0 to 4, so the columns read are Address1 to Address5 and DAddress1 to
            // DAddress5, kept in that order.
            for (int i = 0; i < 5; i++)
            {
                instance.Address.Add(TryParseHelper.TryParseString(row["Address" + (i + 1).ToString()]));
                instance.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DAddress" + (i + 1).ToString()]));
            }

            return instance;
        }

        // Load cache for active state filter
        private void CacheProspectDetails()
        {
            ProspectTable prospectTable = new ProspectTable(this.DataSet);

            _prospectDetailsList = prospectTable.GetAllProspectDetails();

            prospectTable.CloseConnection();
        }

        private void CacheProspectStatusLinkList()
        {
            PersonStatusLinkTable personStatusLinkTable = new PersonStatusLinkTable(EnumPersonType.Prospect, this.DataSet, DBManager);

            PersonStatusValueLinkModels allLinks = personStatusLinkTable.GetAllPersonStatusLinks(false, "");

            _prospectStatusLinkList = new List<PersonStatusValueLinkModel>();

            // A failed read or a null list leaves the empty list, so every status check then finds
            // no match and rejects the row.
            if ((allLinks.Response.RequestSuccessful == true) && (allLinks.PersonStatusValueLinkModelList != null))
            {
                _prospectStatusLinkList = allLinks.PersonStatusValueLinkModelList;
            }
        }

        private bool ActiveStateFilterValid(string prospCode, EnumRelationsActiveStateFilter activeStateFilter)
        {
            bool result = false;

            // Codes match case-insensitively and ignoring surrounding spaces; a prospect missing
            // from the cache, or one with no details, fails the filter.
            ProspectModel prospectModel = _prospectDetailsList.FirstOrDefault(c => c.Code.Trim().ToLower() == prospCode.Trim().ToLower());

            if ((prospectModel != null) && (prospectModel.ProspectDetailsInstance != null))
            {
                // Any filter other than ActiveOnly keeps only inactive prospects; All never
                // reaches here because LoadPaged skips the call.
                if (activeStateFilter == EnumRelationsActiveStateFilter.ActiveOnly)
                {
                    result = !prospectModel.ProspectDetailsInstance.IsInactive;
                }
                else
                {
                    result = prospectModel.ProspectDetailsInstance.IsInactive;
                }
            }

            return result;
        }

        private bool StatusOneFilterValid(string prospCode, int statusOneFilter)
        {
            // True only if a link has status description 1, the same code ignoring case and
            // spaces, and exactly the wanted value. The two methods below differ only in checking
            // description 2 and 3.
            return _prospectStatusLinkList.Any(c => c.PersonStatusDescID == 1 && c.PersonCode.Trim().ToLower() == prospCode.Trim().ToLower() && c.PersonStatusValueID == statusOneFilter);
        }

        private bool StatusTwoFilterValid(string prospCode, int statusTwoFilter)
        {
            return _prospectStatusLinkList.Any(c => c.PersonStatusDescID == 2 && c.PersonCode.Trim().ToLower() == prospCode.Trim().ToLower() && c.PersonStatusValueID == statusTwoFilter);
        }

        private bool StatusThreeFilterValid(string prospCode, int statusThreeFilter)
        {
            return _prospectStatusLinkList.Any(c => c.PersonStatusDescID == 3 && c.PersonCode.Trim().ToLower() == prospCode.Trim().ToLower() && c.PersonStatusValueID == statusThreeFilter);
        }

        #endregion Private methods

        #region Public methods

        /// <summary>
        /// A pageSize below zero means no limit. searchType 0 uses Number and 1 uses Description;
        /// any other value leaves the query unfiltered and unordered. A status filter of -1 turns
        /// that filter off, and a null or empty category list turns the category filter off.
        /// </summary>
        public List<ProspectModel> LoadPaged(int pageSize, string searchValue, int searchType, string lastValue, int activeStateFilter, List<int> categoryFilters = null, int statusOneFilter = -1, int statusTwoFilter = -1, int statusThreeFilter = -1)
        {
            List<ProspectModel> result = new List<ProspectModel>();

            string strSQL = "SELECT * FROM ProspectMaster";

            List<Parameter> lstParams = new List<Parameter>();

            // lastValue wins over searchValue. The >= bound returns the previous page's last row
            // again, e.g. lastValue "P100" yields P100, P101 and so on, and the loop drops the
            // rows equal to lastValue.
            if (lastValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0:
                        strSQL += " WHERE [Number] >= @prospCode ORDER BY [Number]";
                        Parameter paramProspCode1 = new Parameter("prospCode", lastValue, SqlDbType.VarChar);
                        lstParams.Add(paramProspCode1);
                        break;
                    case 1:
                        strSQL += " WHERE Description >= @prospDesc ORDER BY Description";
                        Parameter paramProspDesc1 = new Parameter("prospDesc", lastValue, SqlDbType.VarChar);
                        lstParams.Add(paramProspDesc1);
                        break;
                }
            }
            else if (searchValue.Length > 0)
            {
                switch (searchType)
                {
                    case 0:
                        strSQL += " WHERE [Number] >= @prospCode ORDER BY [Number]";
                        Parameter paramProspCode = new Parameter("prospCode", searchValue, SqlDbType.VarChar);
                        lstParams.Add(paramProspCode);
                        break;
                    case 1:
                        strSQL += " WHERE Description >= @prospDesc ORDER BY Description";
                        Parameter paramProspDesc = new Parameter("prospDesc", searchValue, SqlDbType.VarChar);
                        lstParams.Add(paramProspDesc);
                        break;
                }
            }
            else
            {
                // With neither value set, the whole table is read in the chosen order.
                switch (searchType)
                {
                    case 0:
                        strSQL += " ORDER BY [Number]";
                        break;
                    case 1:
                        strSQL += " ORDER BY Description";
                        break;
                }
            }

            ResponseStatus responseStatus;
            DataTable dataTable = this.GetRows(strSQL, lstParams, out responseStatus);
            if (responseStatus.RequestSuccessful)
            {
                if (dataTable.Rows.Count > 0)
                {
                    // Load ActiveStateFilter cache if needed
                    if (activeStateFilter != (int)EnumRelationsActiveStateFilter.All)
                    {
                        // Loaded once per call before the loop, since every row's check looks its
                        // code up in it.
                        CacheProspectDetails();
                    }

                    foreach (DataRow row in dataTable.Rows)
                    {
                        // The check comes before the row is read, so rows after the page are never
                        // looked at. Filters apply per row, so a page may scan many rows. A
                        // description search keeps reading rows that share the last listed
                        // description, so that description is never split across two pages.
                        if (pageSize >= 0 && result.Count >= pageSize && (searchType != 1 || result.Count == 0 || TryParseHelper.TryParseString(row["Description"]).Trim().ToLower() != result[result.Count - 1].Description.Trim().ToLower()))
                        {
                            // We loaded enough records
                            break;
                        }

                        // Create instance
                        ProspectModel instance = GetProspectInstanceFromDataRow(row);

                        // Each later check runs only while the record is still valid, so the first
                        // failing filter decides.
                        bool recordValid = true;

                        // Check if it's a different record to paged one to avoid duplicates
                        if (lastValue.Length > 0)
                        {
                            // For a description search this drops every row sharing lastValue's
                            // description, which relies on the previous page having taken every
                            // such row before stopping.
                            switch (searchType)
                            {
                                case 0:
                                    // Different prospect number
                                    recordValid = instance.Code.Trim().ToLower() != lastValue.Trim().ToLower();
                                    break;
                                case 1:
                                    // Different prospect description
                                    recordValid = instance.Description.Trim().ToLower() != lastValue.Trim().ToLower();
                                    break;
                            }
                        }

                        // Check if record is valid with ActiveState filter
                        if (recordValid && activeStateFilter != (int)EnumRelationsActiveStateFilter.All)
                        {
                            // The int filter is cast to the enum, and the trimmed code is looked
                            // up in the cache.
                            recordValid = ActiveStateFilterValid(instance.Code.Trim(), (EnumRelationsActiveStateFilter)activeStateFilter);
                        }

                        // Check if record is valid with category filter
                        if ((recordValid) && (categoryFilters != null) && (categoryFilters.Count > 0))
                        {
                            // Category is the parsed int column, matched against the list by
                            // value.
                            recordValid = categoryFilters.Contains(instance.Category);
                        }

                        // Status filters run last, only for rows that passed the others, and the
                        // status links are reloaded for each such row. Every set filter must match
                        // its own status description: e.g. statusOneFilter 3 with the others at -1
                        // needs a link with description 1 and value 3 for this code.
                        if (recordValid)
                        {
                            // Check if record should be filtered with status filters
                            if (statusOneFilter != -1 || statusTwoFilter != -1 || statusThreeFilter != -1)
                            {
                                // Cache prospect status link list
                                CacheProspectStatusLinkList();
                                if (statusOneFilter != -1)
                                {
                                    recordValid = StatusOneFilterValid(instance.Code.Trim(), statusOneFilter);
                                }
                                if (recordValid && statusTwoFilter != -1)
                                {
                                    recordValid = StatusTwoFilterValid(instance.Code.Trim(), statusTwoFilter);
                                }
                                if (recordValid && statusThreeFilter != -1)
                                {
                                    recordValid = StatusThreeFilterValid(instance.Code.Trim(), statusThreeFilter);
                                }
                            }
                        }

                        if (recordValid)
                        {
                            result.Add(instance);
                        }
                        // Set after each row read, so any loop that runs clears the flag left by
                        // an earlier call.
                        _lastPage = false;
                    }// foreach
                }
                else
                {
                    _lastPage = true;
                }
            }
            else
            {
                _lastPage = true;
            }

            // A page shorter than pageSize means the rows ran out. With pageSize 20 and only 12
            // rows passing, LastPage becomes true, while a page filled to 20 stays not last even
            // if no rows follow. With a negative pageSize this never holds, so an unlimited load
            // that finds rows leaves LastPage false.
            if (result.Count < pageSize)
            {
                _lastPage = true;
            }

            // Runs on every path, including a failed query.
            this.CloseConnection();

            return result;
        }

        #endregion Public methods

        #region Properties

        /// <summary>
        /// False until a load sets it, since the constructors clear it.
        /// </summary>
        public bool LastPage
        {
            get { return _lastPage; }
        }

        #endregion Properties
    }
}
