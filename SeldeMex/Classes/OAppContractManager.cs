/*
 * Turns one imported contract record (yyyyMMdd date strings, room code, monthly rent, deposit)
 * into a contract with one item, a run of monthly periods each carrying a booking, and a deposit,
 * and then saves them. ImportContract is the only public entry: it builds _dbContract and then
 * calls CalculatePeriods, SynchronizePeriodsAndReservations and SaveContract in that order, each
 * step reading what the previous one left on _dbContract. Every helper works only on
 * ContractItems[0]. The result is the new contract ID, or 0 when the contract itself was not
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SeldeMex.DBModelsProperty;
using SeldeMex.Property;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Classes
{
    public class OAppContractManager
    {
        private readonly OAppContractModel _OAppContract;
        private readonly ZalvoviaDataSet _zalvoviaDataSet;
        private readonly string _custCode;
        private readonly string _custDesc;

        /// <summary>
        /// The empty contract made in the constructor is replaced in ImportContract before any
        /// helper reads it.
        /// </summary>
        private DBContract _dbContract;

        public OAppContractManager(ZalvoviaDataSet zalvoviaDataSet, OAppContractModel OAppContract, string custCode, string custDesc)
        {
            _zalvoviaDataSet = zalvoviaDataSet;
            _OAppContract = OAppContract;
            _custCode = custCode;
            _custDesc = custDesc;
            _dbContract = new DBContract();

        }

        /// <summary>
        /// Returns the company tax percentage, converted to float, when the parameters allow tax,
        /// and 0 otherwise.
        /// </summary>
        private float GetDefaultTaxPerc()
        {
            var paramTableProperty = new ParameterTableProperty(_zalvoviaDataSet);
            ZalvoviaParameters zalvoviaParams = paramTableProperty.GetZalvoviaParameters();

            float taxPercentage = 0;
            if (zalvoviaParams.CompanyAllowsTax)
            {
                taxPercentage = (float)zalvoviaParams.CompanyTaxPerc;
            }
            return taxPercentage;
        }

        /// <summary>
        /// The first period runs from DateStart to the end of its month, and each later period
        /// starts the day after the previous one ends and ends a day before the same day next
        /// month, clamped to DateEnd. For example, 15 Mar to 10 Jun gives 15–31 Mar, 1–30 Apr, 1–31
        /// May and 1–10 Jun, after which the start 11 Jun is past DateEnd and the loop stops.
        /// </summary>
        private void CalculatePeriods()
        {
            var dbContractItem = _dbContract.ContractItems[0];
            var periodStart = _dbContract.DateStart.Date;
            //Make the period end to coincide with the end of month.  
            //If the end of the month is beyond the end of the contract, then make the end of the period the DateEnd of the contract
            var periodEnd = new DateTime(periodStart.Year, periodStart.Month, 1).AddMonths(1).AddDays(-1);
            if (periodEnd.Date > _dbContract.DateEnd.Date)
            {
                periodEnd = _dbContract.DateEnd.Date;
            }
            // The test is strictly less than, so DateStart equal to or after DateEnd yields no
            // periods, and when DateEnd falls on the first of a month that single day gets no
            // period of its own.
            while (periodStart < _dbContract.DateEnd)
            {
                var contractPeriod = dbContractItem.GetContractPeriod(periodStart, periodEnd);
                if (contractPeriod == null) //period didn't exist
                {
                    dbContractItem.AddContractPeriod(periodStart, periodEnd);
                }
                else
                {
                    //fix them if needed
                    contractPeriod.StartDate = periodStart.Date;
                    contractPeriod.EndDate = periodEnd.Date;
                }

                //Set the period start to the day after the end of the period
                periodStart = periodEnd.AddDays(1);
                //Create the next period ending date
                periodEnd = new DateTime(periodStart.Year, periodStart.Month, periodStart.Day).AddMonths(1).AddDays(-1);
                //If the end period is larger than the contract period then use the end of the contract period
                if (periodEnd.Date > _dbContract.DateEnd.Date)
                {
                    periodEnd = _dbContract.DateEnd.Date;
                }
            }
        }

        /// <summary>
        /// Needs CalculatePeriods to have run first; it gives each period of the first item a
        /// booking, creating one where none exists and otherwise resetting the existing booking's
        /// dates to the period's dates.
        /// </summary>
        private void SynchronizePeriodsAndReservations()
        {
            var dbContractItem = _dbContract.ContractItems[0];
            foreach (var contractPeriod in dbContractItem.ContractPeriods)
            {
                if (contractPeriod.Reservation == null)
                {
                    contractPeriod.Reservation = CreateReservation(contractPeriod, dbContractItem);
                }
                else
                {
                    //fix them if needed
                    contractPeriod.Reservation.ArrivalDate = contractPeriod.StartDate.Date;
                    contractPeriod.Reservation.DepartureDate = contractPeriod.EndDate.Date;
                }
            }
        }

        /// <summary>
        /// Each booking covers exactly one period and has DurationCharged 1 and ItemPrice equal to
        /// the monthly rent, whatever the period's length. It takes TaxPerc, OrderNum and AgentCode
        /// from _dbContract, so the contract must be built before this is called. ContractID is
        /// left unset here and is filled in by SaveContract.
        /// </summary>
        private DBBooking CreateReservation(ContractPeriod contractPeriod, DBContractItem dbContractItem)
        {
            return new DBBooking()
            {
                ClientCode = _custCode,
                ClientDescription = _custDesc,
                ItemCode = dbContractItem.ItemCode,
                ArrivalDate = contractPeriod.StartDate,
                DepartureDate = contractPeriod.EndDate,
                DurationCharged = 1,
                OrderNum = _dbContract.OrderNum,
                AgentCode = _dbContract.AgentCode,
                DateChargeFrom = contractPeriod.StartDate,
                DateChargeTo = contractPeriod.EndDate,
                TaxPerc = _dbContract.TaxPerc,
                StaffCode = _OAppContract.StaffCode,
                ItemPrice = _OAppContract.MonthlyRentAmt
            };
        }

        /// <summary>
        /// The contract is saved first because its new ID is needed as the ContractID of the item,
        /// the bookings and the deposit. If the save fails or returns ID 0, nothing else is saved
        /// and 0 is returned. The outcomes of the item, booking and deposit saves are not checked,
        /// so the returned ID reflects only the contract save.
        /// </summary>
        private int SaveContract()
        {
            int iReturnValue = 0;
            var contractTableProperty = new ContractTable(_zalvoviaDataSet);
            var msgResult = contractTableProperty.SaveContract(_dbContract);
            if (msgResult.RequestSuccessful)
            {
                iReturnValue = msgResult.NewRecordID;
                if (iReturnValue != 0)
                {
                    var contractItemTableProperty = new ContractItemTable(_zalvoviaDataSet);
                    var contractReservationTableProperty = new BookingTable(_zalvoviaDataSet);
                    var dbContractItem = _dbContract.ContractItems[0];
                    dbContractItem.ContractID = iReturnValue;
                    // The item is saved before its bookings and carries the new contract ID.
                    contractItemTableProperty.SaveContractItem(dbContractItem);
                    foreach (var contractPeriod in dbContractItem.ContractPeriods)
                    {
                        if (contractPeriod.Reservation != null)
                        {
                            //make sure we are using the appropriate contract id!
                            contractPeriod.Reservation.ContractID = iReturnValue;
                            contractReservationTableProperty.SaveBooking(contractPeriod.Reservation);
                        }
                    }

                    //save the deposit
                    _dbContract.ContractDeposit.ContractID = iReturnValue;
                    // A new deposit starts with Amount and OriginalAmt both equal to the imported
                    // deposit amount.
                    _dbContract.ContractDeposit.Amount = _OAppContract.DepositAmt;
                    _dbContract.ContractDeposit.OriginalAmt = _OAppContract.DepositAmt;
                    var depositTableProperty = new ContractDepositTable(_zalvoviaDataSet);
                    depositTableProperty.SaveContractDeposit(_dbContract.ContractDeposit);

                }
            }
            return iReturnValue;
        }


        public int ImportContract()
        {
            // ParseExact throws when a date string is null or not exactly yyyyMMdd, so a bad
            // record fails here before anything is built or saved.
            var dateStart = DateTime.ParseExact(_OAppContract.ContractStartDate, "yyyyMMdd", CultureInfo.InvariantCulture);
            var dateEnd = DateTime.ParseExact(_OAppContract.ContractEndDate, "yyyyMMdd", CultureInfo.InvariantCulture);
            //fill the properties
            var taxPerc = GetDefaultTaxPerc();
            // ReservationsMade is set to true because the bookings are created below as part of
            // this import.
            _dbContract = new DBContract()
            {
                CustomerCode = _custCode,
                DateStart = dateStart,
                DateEnd = dateEnd,
                ReservationsMade = true,
                ContractType = _OAppContract.ContractType,
                TaxPerc = taxPerc
            };

            //create the contract item
            _dbContract.ContractItems = new List<DBContractItem>()
            {
                new DBContractItem()
                {
                    // The room code becomes the single contract item, and every booking is made
                    // against it.
                    ItemCode = _OAppContract.RoomCode,
                    InitialAmount = _OAppContract.MonthlyRentAmt
                }
            };



            // The order matters: bookings are made from the periods, and the save needs both the
            // periods and their bookings.
            CalculatePeriods();
            SynchronizePeriodsAndReservations();

            return SaveContract();

        }
    }

}
