/*
 * Loads every accounting period once, at construction, into an in-memory list ordered by financial
 * year and end date, and answers date lookups from that list. Each period's start date is derived,
 * not read. The first period starts on the first day of its end month, and each later one starts
 * the day after the previous period ends. The global block check uses the cached list; the agent
 * check runs a permissions query on each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;


namespace EvolutionDBContext.Classes
{
    public class EvolutionPeriodTable : EvolutionTable
    {
        #region Constructors

        /// <summary>
        /// Filled only by LoadEvolutionPeriods. If the query fails or returns no rows, the list
        /// stays empty, so every lookup returns null and both blocked checks return false.
        /// </summary>
        private List<EvolutionPeriod> _evolutionPeriods;

        public EvolutionPeriodTable(PastelEvoSetting pastelEvoSetting, bool connectSDK) : base(pastelEvoSetting, connectSDK)
        {
            LoadEvolutionPeriods();
        }

        public EvolutionPeriodTable(PastelEvoSetting pastelEvoSetting, EvolutionDBManager evolutionDBManager) : base(pastelEvoSetting, evolutionDBManager)
        {
            LoadEvolutionPeriods();
        }

        #endregion

        #region Private Methods

        private void LoadEvolutionPeriods()
        {
            _evolutionPeriods = new List<EvolutionPeriod>();
            EvolutionPeriod evolutionPeriod;
            string query = "SELECT idPeriod, dPeriodDate, bBlocked, iYearID FROM _etblPeriod ORDER BY iYearID, dPeriodDate";
            DataTable dataTable;
            ResponseStatus responseStatus;

            dataTable = GetRows(query, null, out responseStatus);

            if (responseStatus.RequestSuccessful && dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    evolutionPeriod = GetInstanceFromDataRow(dataRow);
                    _evolutionPeriods.Add(evolutionPeriod);
                }
            }
        }

        /// <summary>
        /// Must be called in load order while _evolutionPeriods is being filled. PeriodNumber is
        /// the list's count plus one, so numbering runs on across years instead of restarting each
        /// year, and the start date comes from the last period already added.
        /// </summary>
        private EvolutionPeriod GetInstanceFromDataRow(System.Data.DataRow row)
        {
            EvolutionPeriod record = new EvolutionPeriod()
            {
                PeriodID = TryParseHelper.TryParseInt(row["idPeriod"]),
                PeriodNumber = _evolutionPeriods.Count + 1,
                GlobalBlocked = TryParseHelper.TryParseBool(row["bBlocked"]),
                PeriodEnd = TryParseHelper.TryParseDate(row["dPeriodDate"]),
                PeriodFinancialYear = TryParseHelper.TryParseInt(row["iYearID"])
            };

            if(record.PeriodNumber == 1)
            {
                record.PeriodStart = new DateTime(record.PeriodEnd.Year, record.PeriodEnd.Month, 1);
            }
            else
            {
                // For example, if the previous period ends on the last day of a month, this one
                // starts on the first day of the next month.
                record.PeriodStart = _evolutionPeriods[(_evolutionPeriods.Count - 1)].PeriodEnd.AddDays(1);
            }

            return record;
        }

        #endregion

        #region Public Methods

        public bool PeriodExists(DateTime periodDate)
        {
            return (GetPeriodByDate(periodDate) != null);
        }

        /// <summary>
        /// Find returns the first match in load order.
        /// </summary>
        public EvolutionPeriod GetPeriodByDate(DateTime periodDate)
        {
            // Bounds are inclusive and compared by date only, so a time on the last day still
            // falls inside its period. Dates outside every period return null.
            return (_evolutionPeriods.Find(c => periodDate.Date >= c.PeriodStart.Date && periodDate.Date <= c.PeriodEnd.Date));
        }
        
        public bool IsPeriodGlobalBlocked(DateTime periodDate)
        {
            EvolutionPeriod period = GetPeriodByDate(periodDate);
            bool isBlocked = false;

            if(period != null)
            {
                isBlocked = period.GlobalBlocked;
            }

            return isBlocked;
        }

        /// <summary>
        /// A date counts as blocked only when a period covers it and the PeriodPermissions query
        /// returns exactly one row whose Allow is false. No covering period, no row, several rows
        /// or a failed query all give false.
        /// </summary>
        public bool IsPeriodBlockedAgent(DateTime periodDate, int agentID)
        {
            EvolutionPeriod period = GetPeriodByDate(periodDate);
            bool isBlocked = false;

            if(period != null)
            {
                string query = "SELECT Allow FROM PeriodPermissions WHERE Period = @periodID AND AgentId = @agentID";

                List<Parameter> paramList = new List<Parameter>();

                Parameter periodIDParam = new Parameter("periodID", period.PeriodID, System.Data.SqlDbType.Int);
                paramList.Add(periodIDParam);

                Parameter agentIDParam = new Parameter("agentID", agentID, System.Data.SqlDbType.Int);
                paramList.Add(agentIDParam);

                DataTable dataTable;
                ResponseStatus responseStatus;

                dataTable = GetRows(query, paramList, out responseStatus);

                if (responseStatus.RequestSuccessful && dataTable != null && dataTable.Rows.Count == 1)
                {
                    isBlocked = !(TryParseHelper.TryParseBool(dataTable.Rows[0]["Allow"]));
                }
            }

            return isBlocked;
        }

        #endregion

    }
}
