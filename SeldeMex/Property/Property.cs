/*
 * Four table classes, each derived from ZalvoviaTable, read and write branch, contract, contract
 * deposit and contract item rows. Every method builds SQL text and a list of Parameter objects,
 * then passes them to the inherited GetRows (reads) or ModifyRows (writes), which report their
 * outcome through a ResponseStatus. Read paths turn each DataRow into a model object through
 * TryParseHelper. Save paths pair a private query builder with a private parameter builder, and
 * the public Save method combines the two. Each query builder writes only an INSERT statement, so
 * a save adds a row instead of updating one.
 */
using System;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using System.Data;
using System.Collections.Generic;
using SeldeMex.General;
using SeldeMex.DBModelsProperty;

namespace SeldeMex.Property
{
    /// <summary>
    /// Gives read access to the Branch table.
    /// </summary>
    public class BranchTable : ZalvoviaTable
    {
        public BranchTable(string dataSetCode) : base(dataSetCode)
        {

        }
        public BranchTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }
        /// <summary>
        /// Maps one Branch row to a branch object. The Colour column fills VBColor, and the ID
        /// column fills BranchID.
        /// </summary>
        private ZalvoviaPropertyBranch GetInstanceFromRow(DataRow row)
        {
            ZalvoviaPropertyBranch branch = new ZalvoviaPropertyBranch
            {
                BranchID = TryParseHelper.TryParseInt(row["ID"]),
                City = TryParseHelper.TryParseString(row["City"]),
                Country = TryParseHelper.TryParseString(row["Country"]),
                VBColor = TryParseHelper.TryParseInt(row["Colour"]),
                GenderAllowed = TryParseHelper.TryParseInt(row["GenderAllowed"])
            };
            return branch;
        }
        /// <summary>
        /// Returns branches whose GenderAllowed column equals 0 or equals the integer value of the
        /// filter, ordered by City. For example, a filter whose value is 2 gives IN (0, 2). Rows
        /// stored with 0 therefore match every filter.
        /// </summary>
        public ZalvoviaPropertyBranches GetAllBranches(EnumGenderAllowedFilter genderAllowed)
        {
            DataTable dt;
            string query = "SELECT * FROM Branch WHERE GenderAllowed IN (@genderAny, @genderAllowed) ORDER BY City";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("genderAny", 0, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("genderAllowed", (int)genderAllowed, SqlDbType.Int);
            parameters.Add(param);
            ZalvoviaPropertyBranches branches = new ZalvoviaPropertyBranches();
            ResponseStatus status;
            dt = this.GetRows(query, parameters, out status);
            // If the read fails, BranchList stays empty. The failure is still reported because
            // Response is set below for both outcomes.
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in dt.Rows)
                {
                    ZalvoviaPropertyBranch branch = this.GetInstanceFromRow(row);
                    branches.BranchList.Add(branch);
                }
            }
            // The status goes on the result whether or not the read succeeded, so callers should
            // check Response before they trust BranchList.
            branches.Response = status;
            return branches;
        }
        /// <summary>
        /// Returns the first row that matches, or a newly constructed branch when the read fails or
        /// finds nothing. Response is set in both cases.
        /// </summary>
        public ZalvoviaPropertyBranch GetBranchByID(int branchID)
        {
            DataTable dt;
            string query = "SELECT * FROM Branch WHERE ID = @branchID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("branchID", branchID, SqlDbType.Int);
            parameters.Add(param);
            ResponseStatus status;
            dt = this.GetRows(query, parameters, out status);
            ZalvoviaPropertyBranch branch = new ZalvoviaPropertyBranch();
            // The row count is checked along with RequestSuccessful, so an empty result is not
            // indexed.
            if (status.RequestSuccessful && dt.Rows.Count > 0)
            {
                branch = this.GetInstanceFromRow(dt.Rows[0]);
            }
            branch.Response = status;
            return branch;
        }
    }

    /// <summary>
    /// Writes deposit rows for contracts into the ContractDeposits table.
    /// </summary>
    public class ContractDepositTable : ZalvoviaTable
    {
        public ContractDepositTable(string dataSetCode) : base(dataSetCode)
        {

        }
        public ContractDepositTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }

        /// <summary>
        /// Builds the INSERT statement only when newRecord is true. Otherwise the method returns
        /// the empty string it started with. The parameter names here must match the names used in
        /// ConstructSaveContractDepParameters.
        /// </summary>
        private string ConstructSaveContractDepQuery(bool newRecord)
        {
            string query = "";
            if (newRecord)
            {
                query = "INSERT INTO ContractDeposits (" +
                    "ContractID, Amount, AmountPaid, Raised, DateRaised, Applied, Refunded, DateCompleted, DateDue, " +
                    "ForfeitAmount, ForfeitPerc, TakeOnAmount, InvNum, OriginalAmt) " +
                    "VALUES (@contractID, @amount, @amountPaid, @raised, @dateRaised, @applied, @refunded, @dateCompleted, @dateDue, " +
                    "@forfeitAmt, @forfeitPerc, @takeOnAmt, @invNum, @originalAmt)";
            }
            return query;
        }
        /// <summary>
        /// Builds one parameter for each placeholder in the INSERT. Several values are sent as NULL
        /// unless a related flag is set.
        /// </summary>
        private List<Parameter> ConstructSaveContractDepParameters(DBContractDeposit dbContractDeposit)
        {
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("contractID", dbContractDeposit.ContractID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("amount", dbContractDeposit.Amount, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("amountPaid", dbContractDeposit.AmountPaid, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("raised", dbContractDeposit.Raised, SqlDbType.Bit);
            parameters.Add(param);
            // DateRaised is stored only when Raised is true, and its time of day is removed
            // through .Date.
            if (dbContractDeposit.Raised)
            {
                param = new Parameter("dateRaised", dbContractDeposit.DateRaised.Date, SqlDbType.DateTime);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("dateRaised", null, SqlDbType.DateTime);
                parameters.Add(param);
            }
            param = new Parameter("applied", dbContractDeposit.Applied, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("refunded", dbContractDeposit.Refunded, SqlDbType.Bit);
            parameters.Add(param);
            // DateCompleted depends on Applied alone. When only Refunded is set, DateCompleted is
            // still sent as NULL.
            if (dbContractDeposit.Applied)
            {
                param = new Parameter("dateCompleted", dbContractDeposit.DateCompleted.Date, SqlDbType.DateTime);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("dateCompleted", null, SqlDbType.DateTime);
                parameters.Add(param);
            }
            // DateDue is always sent, with the time part removed.
            param = new Parameter("dateDue", dbContractDeposit.DateDue.Date, SqlDbType.DateTime);
            parameters.Add(param);
            // The forfeit amount and percentage are kept only for refunded deposits. Both are sent
            // as Money, including the percentage.
            if (dbContractDeposit.Refunded)
            {
                param = new Parameter("forfeitAmt", dbContractDeposit.ForfeitAmount, SqlDbType.Money);
                parameters.Add(param);
                param = new Parameter("forfeitPerc", dbContractDeposit.ForfeitPerc, SqlDbType.Money);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("forfeitAmt", null, SqlDbType.Money);
                parameters.Add(param);
                param = new Parameter("forfeitPerc", null, SqlDbType.Money);
                parameters.Add(param);
            }
            // takeOnAmt and invNum are sent as NULL on every save, whatever the deposit holds.
            param = new Parameter("takeOnAmt", null, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("invNum", null, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("originalAmt", dbContractDeposit.OriginalAmt, SqlDbType.Money);
            parameters.Add(param);
            return parameters;
        }


        /// <summary>
        /// A deposit counts as new when its ID is 0. That choice picks the query, and the result of
        /// ModifyRows is returned unchanged.
        /// </summary>
        public ResponseStatus SaveContractDeposit(DBContractDeposit dbContractDeposit)
        {
            bool newRecord = dbContractDeposit.ID == 0;
            string query = this.ConstructSaveContractDepQuery(newRecord);
            List<Parameter> parameters = this.ConstructSaveContractDepParameters(dbContractDeposit);
            return this.ModifyRows(query, parameters);
        }
    }

    /// <summary>
    /// Writes contract item rows into the ContractItems table.
    /// </summary>
    public class ContractItemTable : ZalvoviaTable
    {
        public ContractItemTable(string dataSetCode) : base(dataSetCode)
        {

        }
        public ContractItemTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }

        /// <summary>
        /// Builds the INSERT statement only when newRecord is true, and an empty string otherwise.
        /// SaveContractItem always passes true.
        /// </summary>
        private string ConstructSaveContractItemQuery(bool newRecord)
        {
            string query = "";
            if (newRecord)
            {
                query = "INSERT INTO ContractItems (" +
                    "ContractID, ItemCode, InitialAmount, SubhireInitialAmount, SubhireEscPerc, " +
                    "SubhireEscMonth, EscMonth, EscPerc, EscYearStart, MarketRelatedAmount, StandardAmount, " +
                    "Floorspace, YearlyEsc, SubhireYearlyEsc, MConEscBase) " +
                    "VALUES (@contractID, @itemCode, @initialAmt, @SHInitialAmt, @SHEscPerc, @SHEscMonth, @escMonth, @escPerc, @escYearStart, " +
                    "@marketRelatedAmt, @stdAmount, @floorspace, @yearlyEsc, @SHYearlyEsc, @MConEscBase)";
            }
            return query;
        }
        /// <summary>
        /// Builds one parameter for each placeholder in the INSERT, in the same order as the column
        /// list. Percentages and floorspace are sent as Money, and the yearly escalation flags are
        /// sent as Bit.
        /// </summary>
        private List<Parameter> ConstructSaveContractItemParameters(DBContractItem dbContractItem)
        {
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("contractID", dbContractItem.ContractID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("itemCode", dbContractItem.ItemCode, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("initialAmt", dbContractItem.InitialAmount, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("SHInitialAmt", dbContractItem.SubhireInitialAmount, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("SHEscPerc", dbContractItem.SubhireEscPerc, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("SHEscMonth", dbContractItem.SubhireEscMonth, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("escMonth", dbContractItem.EscMonth, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("escPerc", dbContractItem.EscPerc, SqlDbType.Money);
            parameters.Add(param);
            // escYearStart is sent as NULL on every save.
            param = new Parameter("escYearStart", null, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("marketRelatedAmt", dbContractItem.MarketRelatedAmount, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("stdAmount", dbContractItem.StandardAmount, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("floorspace", dbContractItem.Floorspace, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("yearlyEsc", dbContractItem.YearlyEsc, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("SHYearlyEsc", dbContractItem.SubhireYearlyEsc, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("MConEscBase", dbContractItem.MConEscBase, SqlDbType.Money);
            parameters.Add(param);
            return parameters;
        }

        //Delete all Contract Items when user is re-saving 
        private void DeleteAllContractItems(int contractID)
        {
            // Removes every item that belongs to the contract. ModifyRows returns a status here,
            // but it is discarded.
            string query = "DELETE FROM ContractItems WHERE ContractID = @contractID";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("contractID", contractID, SqlDbType.Int);
            parameters.Add(param);
            this.ModifyRows(query, parameters);
        }

        /// <summary>
        /// Deletes all items of the contract first, then inserts this one item. After a successful
        /// call, the contract has exactly this item in the table. Callers that save several items
        /// in a row keep only the last one. Only the status of the insert is returned.
        /// </summary>
        public ResponseStatus SaveContractItem(DBContractItem dbContractItem)
        {
            this.DeleteAllContractItems(dbContractItem.ContractID);
            string query = this.ConstructSaveContractItemQuery(true);
            List<Parameter> parameters = this.ConstructSaveContractItemParameters(dbContractItem);
            return this.ModifyRows(query, parameters);
        }
    }

    /// <summary>
    /// Reads and writes the Contracts table. New rows get their ID from this code, not from the
    /// database.
    /// </summary>
    public class ContractTable : ZalvoviaTable
    {
        public ContractTable(string dataSetCode) : base(dataSetCode)
        {

        }
        public ContractTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }
        /// <summary>
        /// Maps one Contracts row to a DBContract. It reads the column spelled "Id". Commission and
        /// tax percentages are read as doubles and narrowed to float.
        /// </summary>
        private DBContract GetInstanceFromRow(DataRow row)
        {
           DBContract contract = new DBContract
            {
                ID = TryParseHelper.TryParseInt(row["Id"]),
                CustomerCode = TryParseHelper.TryParseString(row["CustomerCode"]),
                DateStart = TryParseHelper.TryParseDate(row["DateStart"]),
                DateEnd = TryParseHelper.TryParseDate(row["DateEnd"]),
                ReservationsMade = TryParseHelper.TryParseBool(row["ReservationsMade"]),
                Cancelled = TryParseHelper.TryParseBool(row["Cancelled"]),
                PaymentDay = TryParseHelper.TryParseInt(row["PaymentDay"]),
                Completed = TryParseHelper.TryParseBool(row["Completed"]),
                ContractMonths = TryParseHelper.TryParseInt(row["ContractMonths"]),
                ContractType = TryParseHelper.TryParseInt(row["ContractType"]),
                LastAppliedCommissionPerc = (float)TryParseHelper.TryParseDouble(row["LastAppliedCommissionPerc"]),
                OrderNum = TryParseHelper.TryParseString(row["OrderNum"]),
                UseDepBankGuarantee = TryParseHelper.TryParseBool(row["UseDepBankGuarantee"]),
                Comments = TryParseHelper.TryParseString(row["Comments"]),
                TaxPerc = (float)TryParseHelper.TryParseDouble(row["TaxPerc"]),
                AgentCode = TryParseHelper.TryParseString(row["AgentCode"])
            };
            return contract;
        }
        /// <summary>
        /// Returns the highest existing Id. It returns 0 when the table is empty or the read fails,
        /// so the first contract saved gets ID 1. Passing null parameters is allowed here because
        /// the query has no placeholders.
        /// </summary>
        private int GetLastContractID()
        {
            DataTable dt;
            string query = "SELECT TOP 1 Id FROM Contracts ORDER BY Id DESC";
            ResponseStatus status;
            dt = this.GetRows(query, null, out status);
            int contractID = 0; 
            if (status.RequestSuccessful && dt.Rows.Count > 0)
            {
                contractID = TryParseHelper.TryParseInt(dt.Rows[0]["Id"]);
            }
            return contractID;
        } 
        
        /// <summary>
        /// Builds the INSERT statement only when newRecord is true, and an empty string otherwise.
        /// Unlike the other tables, the Id column is written explicitly.
        /// </summary>
        private string ConstructSaveContractQuery(bool newRecord)
        {
            string query = "";
            if (newRecord)
            {
                query = "INSERT INTO Contracts " +
                    "(Id, CustomerCode, DateStart, DateEnd, ReservationsMade, Cancelled, PaymentDay, Completed, " +
                    "ContractMonths, ContractType, LastAppliedCommissionPerc, OrderNum, UseDepBankGuarantee, Comments, TaxPerc, AgentCode) " +
                    "VALUES (@id, @custCode, @dateStart, @dateEnd, @resMade, @cancelled, @paymentDay, @completed, " +
                    "@contractMonths, @contractType, @lastAppliedCommPerc, @orderNum, @useDepBankGuarantee, @comments, @taxPerc, @agentCode)";
            }
            return query;
        }
        /// <summary>
        /// Changes the DBContract it is given. A contract with ID 0 gets the highest current Id
        /// plus one. For example, if the highest Id is 41, the new contract is saved as 42.
        /// </summary>
        private List<Parameter> ConstructSaveContractParameters(DBContract dbContract)
        {
            List<Parameter> parameters = new List<Parameter>();
            if (dbContract.ID == 0)
            {
                // This write is visible to the caller through dbContract. SaveContract relies on
                // it to report the new ID.
                dbContract.ID = this.GetLastContractID() + 1;
            }
            Parameter param;
            param = new Parameter("id", dbContract.ID, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("custCode", dbContract.CustomerCode, SqlDbType.VarChar);
            parameters.Add(param);
            // Both contract dates are stored without their time of day.
            param = new Parameter("dateStart", dbContract.DateStart.Date, SqlDbType.DateTime);
            parameters.Add(param);
            param = new Parameter("dateEnd", dbContract.DateEnd.Date, SqlDbType.DateTime);
            parameters.Add(param);
            param = new Parameter("resMade", dbContract.ReservationsMade, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("cancelled", dbContract.Cancelled, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("paymentDay", dbContract.PaymentDay, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("completed", dbContract.Completed, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("contractMonths", dbContract.ContractMonths, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("contractType", dbContract.ContractType, SqlDbType.Int);
            parameters.Add(param);
            // The float percentages are sent as Money parameters.
            param = new Parameter("lastAppliedCommPerc", dbContract.LastAppliedCommissionPerc, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("orderNum", dbContract.OrderNum, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("useDepBankGuarantee", dbContract.UseDepBankGuarantee, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("comments", dbContract.Comments, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("taxPerc", dbContract.TaxPerc, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("agentCode", dbContract.AgentCode, SqlDbType.VarChar);
            parameters.Add(param);
            return parameters;
        }

        /// <summary>
        /// Decides whether the record is new before the parameters are built.
        /// ConstructSaveContractParameters replaces an ID of 0 with a real number, so checking
        /// afterwards would always find an existing record.
        /// </summary>
        public ResponseStatus SaveContract(DBContract dbContract)
        {
            bool newRecord = dbContract.ID == 0;
            string query = this.ConstructSaveContractQuery(newRecord);
            List<Parameter> parameters = this.ConstructSaveContractParameters(dbContract);
            ResponseStatus status = this.ModifyRows(query, parameters);
            // For an insert, the ID that was assigned is returned in NewRecordID. The status comes
            // from ModifyRows, and the ID is copied onto it whatever the outcome.
            if (newRecord)
            {
                status.NewRecordID = dbContract.ID;
            }
            return status;
        }

        /// <summary>
        /// Finds a contract that is not cancelled, covers the given date, and has an item with the
        /// given code. Both date bounds are inclusive, and the date is compared without its time.
        /// </summary>
        public DBContract GetContractByDate(DateTime contractDate, string itemCode)
        {
            DBContract dbContract = new DBContract();

            // The join returns one row for each matching item. A contract with two rows for the
            // same code therefore appears twice. The query has no ORDER BY, so when several rows
            // match, the query does not decide which one comes first.
            string query = "SELECT C.* FROM Contracts C " +
                "INNER JOIN ContractItems CI ON C.ID = CI.ContractID " +
                "WHERE C.DateStart <= @contractDate AND " +
                "C.DateEnd >= @contractDate AND " +
                "C.Cancelled = @cancelled AND " +
                "CI.ItemCode = @itemCode"; 
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("contractDate", contractDate.Date, SqlDbType.DateTime);
            parameters.Add(param);
            param = new Parameter("cancelled", false, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("itemCode", itemCode, SqlDbType.VarChar);
            parameters.Add(param);
            DataTable dt;
            ResponseStatus status;
            dt = this.GetRows(query, parameters, out status);
            // Returns the first row, or a new empty DBContract when nothing matches or the read
            // fails. No ResponseStatus is passed back, so a failed read looks the same as no
            // match.
            if (status.RequestSuccessful && dt.Rows.Count > 0)
            {
                dbContract = this.GetInstanceFromRow(dt.Rows[0]);
            }
            return dbContract;
        }

        /// <summary>
        /// Returns the contract only when exactly one row matches. Otherwise, including when the
        /// read fails, it returns a new empty DBContract.
        /// </summary>
        public DBContract GetContractByID(int contractID)
        {
            DBContract dbContract = new DBContract();

            string query = "SELECT * FROM Contracts WHERE ID = @id";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param;
            param = new Parameter("id", contractID, SqlDbType.Int);
            parameters.Add(param);
            DataTable dt;
            ResponseStatus status;
            dt = this.GetRows(query, parameters, out status);
            if (status.RequestSuccessful && dt.Rows.Count == 1)
            {
                dbContract = this.GetInstanceFromRow(dt.Rows[0]);
            }
            return dbContract;
        }
    }
}
