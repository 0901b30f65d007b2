/*
 * Keeps one booking's additional costs in memory and writes them back to the
 * ReservationAdditionalCosts table. Both constructors read the stored rows straight away, joined
 * to Rates for the rate description, tax flag and tax code. Callers then add entries with Add,
 * read or search the shared list and call Save. Save inserts entries whose ID is still 0 and
 * updates the rest. Rate entries are matched by rate code and other entries by remark text, so
 * repeated adds change or skip an entry rather than adding a second one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using ObroFenSettings.QueriesAndUpdatesForJournaling;
using System.Linq;

namespace SeldeMex.Property
{
    public class ReservationAddCostsTable : ZalvoviaTable
    {
        /// <summary>
        /// The one list that loading, Add, the Find methods, the total and Save all work on; it is
        /// replaced with a new list each time LoadAdditionalCosts runs.
        /// </summary>
        private List<AdditionalCost> _addCosts;
        private readonly int _bookingNumber;
        private readonly Booking _booking;

        #region Constructor

        public ReservationAddCostsTable(string dataSetCode, int bookingNumber, Booking booking) : base(dataSetCode)
        {
			_bookingNumber = bookingNumber;
            _booking = booking;

			LoadAdditionalCosts();
		}

        public ReservationAddCostsTable(ZalvoviaDataSet zalvoviaDataSet, int bookingNumber, Booking booking) : base(zalvoviaDataSet)
        {
			_bookingNumber = bookingNumber;
            _booking = booking;

			LoadAdditionalCosts();
		}
        #endregion

        /// <summary>
        /// Builds an entry from one joined row; ParentID comes from this table's booking number,
        /// not from the row.
        /// </summary>
        private AdditionalCost GetInstanceFromRow(DataRow row)
        {
            AdditionalCost instance = new AdditionalCost
            {
                ID = row["Id"].TryParseInt(),
                ParentID = _bookingNumber,
                Type = (EnumAddCostType)row["Type"].TryParseInt()
            };

            // Only rate entries carry rate and tax data, and their remarks are forced to empty;
            // other types keep only their remarks.
            if (instance.Type == EnumAddCostType.Rate)
            {
                instance.RateCode = row["RateCode"].TryParseString();
                instance.RateDesc = row["Description"].TryParseString();
                // RateTaxCode is the alias the load query gives to the tax code of the joined
                // rate, which is kept apart from the entry's own stored TaxCode.
                instance.RateTaxCode = row["RateTaxCode"].TryParseInt();
                instance.RateAllowsTax = row["AllowTax"].TryParseBool();
                
                instance.OldTaxSystem = row["OldTaxSystem"].TryParseBool();
                instance.TaxPerc = row["TaxPerc"].TryParseDouble();
                instance.TaxCode = row["TaxCode"].TryParseInt();

                instance.Remarks = "";
            }
            else
            {
                instance.Remarks = row["Remarks"].TryParseString();
            }

            // Quantity and both charges are read for every type.
            instance.Qty = row["Qty"].TryParseDouble();
            instance.InclCharge = row["InclCharge"].TryParseDouble();
            instance.ExclCharge = row["ExclCharge"].TryParseDouble();

            return instance;
        }

        private void LoadAdditionalCosts()
        {
            _addCosts = new List<AdditionalCost>();

            // The LEFT JOIN keeps cost rows that have no matching rate; their rate columns come
            // back empty from the join.
            var query = "SELECT RAC.*, R.Description, R.AllowTax, R.TaxCode As RateTaxCode FROM ReservationAdditionalCosts RAC " +
                        "LEFT JOIN Rates R ON RAC.RateCode = R.Code " +
                        "WHERE ReservationNum = @bookingNum ORDER BY Id";

            var parameters = new List<Parameter>
                {
                    new Parameter("bookingNum", _bookingNumber, SqlDbType.Int)
                };

            ResponseStatus status;
            DataTable data = GetRows(query, parameters, out status);

            // If the query fails the list stays empty, so Count is 0 and a later Save writes
            // nothing.
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in data.Rows)
                {
                    AdditionalCost newAddCost = GetInstanceFromRow(row);
                    _addCosts.Add(newAddCost);
                }
            }
        }

        private List<Parameter> GetAddCostParameters(AdditionalCost addCost)
        {
            List<Parameter> parameters = new List<Parameter>
                {
                    new Parameter("resNum", addCost.ParentID, SqlDbType.Int),
                    new Parameter("type", (int)addCost.Type, SqlDbType.Int),
                    new Parameter("rateCode", addCost.RateCode, SqlDbType.VarChar),
                    new Parameter("qty", addCost.Qty, SqlDbType.Float),
                    new Parameter("exclCharge", addCost.ExclCharge, SqlDbType.Float),
                    new Parameter("inclCharge", addCost.InclCharge, SqlDbType.Float),
                    new Parameter("remarks", addCost.Remarks, SqlDbType.VarChar),
                    new Parameter("oldTaxSystem", addCost.OldTaxSystem, SqlDbType.Bit)
                };

            // A new entry (ID 0) is written with tax percentage 0 and its rate's tax code, while a
            // stored entry keeps its saved TaxPerc and TaxCode. For example, a new entry whose
            // rate has tax code 3 is inserted with taxPerc 0 and taxCode 3.
            if (addCost.ID == 0)
            {
                parameters.Add(new Parameter("taxPerc", 0, SqlDbType.Float));
                parameters.Add(new Parameter("taxCode", addCost.RateTaxCode, SqlDbType.Int));
            }
            else
            {
                parameters.Add(new Parameter("taxPerc", addCost.TaxPerc, SqlDbType.Float));
                parameters.Add(new Parameter("taxCode", addCost.TaxCode, SqlDbType.Int));
            }

            return parameters;
        }

        private ResponseStatus SaveNew(AdditionalCost addCost)
        {
            var query = "INSERT INTO ReservationAdditionalCosts (ReservationNum, Type, RateCode, Qty, ExclCharge, InclCharge, Remarks, OldTaxSystem, TaxPerc, TaxCode) OUTPUT INSERTED.Id " +
                        "VALUES (@resNum, @type, @rateCode, @qty, @exclCharge, @inclCharge, @remarks, @oldTaxSystem, @taxPerc, @taxCode)";

            List<Parameter> parameters = GetAddCostParameters(addCost);
            // The new ID is kept on the entry, so a later Save updates it instead of inserting it
            // again.
            ResponseStatus response = SaveNewRecordIntScalar(query, parameters);
            addCost.ID = response.NewRecordID;
            return response;
        }

        private ResponseStatus UpdateExisting(AdditionalCost addCost)
        {
            var query = "UPDATE ReservationAdditionalCosts SET ReservationNum = @resNum, Type = @type, RateCode = @rateCode, Qty = @qty, " +
                        "ExclCharge = @exclCharge, InclCharge = @inclCharge, Remarks = @remarks, OldTaxSystem = @oldTaxSystem, TaxPerc = @taxPerc, TaxCode = @taxCode " +
                        "WHERE Id = @id";

            List<Parameter> parameters = GetAddCostParameters(addCost);
            // The id parameter is added last because the shared parameter list does not include
            // it.
            parameters.Add(new Parameter("id", addCost.ID, SqlDbType.Int));

            return ModifyRows(query, parameters);
        }

        /// <summary>
        /// For a rate that is already listed, only InclCharge and Qty are copied onto the existing
        /// entry, which keeps its ID, so Save updates that row. A non-rate entry whose remark
        /// matches an existing one is dropped.
        /// </summary>
        private void AddAdditionalCostToList(AdditionalCost newAddCost)
        {
            if (newAddCost.Type == EnumAddCostType.Rate)
            {
                var addCost = FindAddCostWithCode(newAddCost.RateCode);
                if (addCost != null)
                {
                    addCost.InclCharge = newAddCost.InclCharge;
                    addCost.Qty = newAddCost.Qty;
                }
                else
                {
                    _addCosts.Add(newAddCost);
                }
            }
            else
            {
                var addCost = FindAddCostWithRemark(newAddCost.Remarks);
                if (addCost == null)
                {
                    _addCosts.Add(newAddCost);
                }
            }
        }

        public AdditionalCost FindAddCostWithCode(string rateCode)
        {
            return _addCosts.FirstOrDefault(c => c.RateCode == rateCode);
        }

        public AdditionalCost FindAddCostWithID(int id)
        {
            return _addCosts.FirstOrDefault(c => c.ID == id);
        }

        public AdditionalCost FindAddCostWithRemark(string remark)
        {
            // Remarks are compared after lowercasing and trimming, so "Late checkout " matches
            // "late checkout".
            return _addCosts.FirstOrDefault(c => c.Remarks.ToLower().Trim() == remark.ToLower().Trim());
        }

        /// <summary>
        /// Adds up only the inclusive charges. Entries of 50 and 25.5 give 75.5, and an empty list
        /// gives 0.
        /// </summary>
        public double CalculateTotalIncl()
        {
            double total = 0;

            foreach (var addCost in _addCosts)
            {
                total += addCost.InclCharge;
            }

            return total;
        }

        /// <summary>
        /// The rate argument is read only when the type is Rate, and remarks only for other types.
        /// ExclCharge is not set here, and the new entry gets an ID only when Save inserts it.
        /// </summary>
        public void Add(EnumAddCostType type, Rate rate, double qty, double inclCharge, string remarks)
        {
            AdditionalCost newAddCost = new AdditionalCost
            {
                ParentID = _bookingNumber,
                Type = type
            };

            if (type == EnumAddCostType.Rate)
            {
                newAddCost.RateCode = rate.Code;
                newAddCost.RateDesc = rate.Description;
                newAddCost.RateAllowsTax = rate.RateAllowsTax;
                newAddCost.RateTaxCode = rate.TaxCode;

                newAddCost.Remarks = "";
            }
            else
            {
                newAddCost.Remarks = remarks;
            }

            newAddCost.Qty = qty;
            newAddCost.InclCharge = inclCharge;

            AddAdditionalCostToList(newAddCost);
        }

        /// <summary>
        /// An empty list returns the newly constructed status without any database call.
        /// </summary>
        public ResponseStatus Save()
        {
            ResponseStatus results = new ResponseStatus();

            foreach (var addCost in _addCosts)
            {
                if (addCost.ID == 0)
                {
                    results = SaveNew(addCost);
                }
                else
                {
                    results = UpdateExisting(addCost);
                }

                // Stops at the first failed write and returns that status. Entries saved before it
                // stay written, and the entries after it are not attempted.
                if (!results.RequestSuccessful)
                {
                    break;
                }
            }

            return results;
        }

        #region Properties

        public int Count
        {
            get { return _addCosts.Count; }
        }

        public int BookingNumber
        {
            get { return _bookingNumber; }
        }

        /// <summary>
        /// Returns the live list, so changes made through it are what Save writes.
        /// </summary>
        public List<AdditionalCost> AddCosts
        {
            get { return _addCosts; }
        }

        #endregion
    }
}
