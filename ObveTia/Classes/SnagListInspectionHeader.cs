/*
 * Holds one snag list inspection: its header texts, dates, tenant and contract details, and a flat
 * list of inspection lines. In that list, area lines and area item lines are mixed and told apart
 * by LineType and AreaID. The lookup methods filter the list by type and area, and the count
 * methods build on GetLinesByType. DetermineStatus derives an overall status from the Completed
 * flag and from what has been filled in on the item lines.
 */
using System;
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class SnagListInspectionHeader
    {
        public int SnagListInspectionID { get; set; }
        public int SnagListLayoutID { get; set; }
        public int ContractID { get; set; }
        public int BookingNumber { get; set; }
        public string HeaderText { get; set; }
        public string OptionOneTitle { get; set; }
        public string OptionTwoTitle { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public DateTime DateSigned { get; set; }
        public bool Completed { get; set; }

        public string ItemCode { get; set; }
        public string TenantCode { get; set; }
        public string TenantDescription { get; set; }
        public DateTime OccupationDate { get; set; }
        public DateTime MoveOutDate { get; set; }


        public List<SnagListInspectionLine> SnagListInspectionLines { get; set; }
        public ResponseStatus Response { get; set; }

        public SnagListInspectionHeader()
        {
            SnagListInspectionID = 0;
            SnagListLayoutID = 0;
            ContractID = 0;
            BookingNumber = 0;
            HeaderText = "";
            OptionOneTitle = "";
            OptionTwoTitle = "";
            // The three timestamps default to the moment of construction, while the occupation and
            // move-out dates default to today's date with no time part.
            DateCreated = DateTime.Now;
            DateLastUpdated = DateTime.Now;
            DateSigned = DateTime.Now;
            Completed = false;

            ItemCode = "";
            TenantCode = "";
            TenantDescription = "";
            OccupationDate = DateTime.Now.Date;
            MoveOutDate = DateTime.Now.Date;

            SnagListInspectionLines = new List<SnagListInspectionLine>();
            Response = null;
        }

        /// <summary>
        /// Returns a new list in the original order; a null or empty line list gives an empty list
        /// rather than null, so callers can iterate the result without checks.
        /// </summary>
        public List<SnagListInspectionLine> GetLinesByType(EnumSnagListInspectionLineType lineType)
        {
            List<SnagListInspectionLine> returnLines = new List<SnagListInspectionLine>();

            if (SnagListInspectionLines != null && SnagListInspectionLines.Count > 0)
            {
                foreach (var il in SnagListInspectionLines)
                {
                    if (il.LineType == lineType)
                    {
                        returnLines.Add(il);
                    }
                }
            }

            return returnLines;
        }

        /// <summary>
        /// Returns the first Area line with that AreaID, or null when there is none or when the
        /// line list is null or empty.
        /// </summary>
        public SnagListInspectionLine GetAreaLineByID(int areaID)
        {
            SnagListInspectionLine returnLine = null;

            if (SnagListInspectionLines != null && SnagListInspectionLines.Count > 0)
            {
                returnLine = SnagListInspectionLines.Find(c => c.LineType == EnumSnagListInspectionLineType.Area && c.AreaID == areaID);
            }

            return returnLine;
        }

        /// <summary>
        /// Collects the AreaItem lines of one area in their original order; unlike GetAreaLineByID,
        /// this never returns null.
        /// </summary>
        public List<SnagListInspectionLine> GetAreaItemLinesByAreaID(int areaID)
        {
            List<SnagListInspectionLine> returnLines = new List<SnagListInspectionLine>();

            if (SnagListInspectionLines != null && SnagListInspectionLines.Count > 0)
            {
                foreach (var il in SnagListInspectionLines)
                {
                    if (il.LineType == EnumSnagListInspectionLineType.AreaItem && il.AreaID == areaID)
                    {
                        returnLines.Add(il);
                    }
                }
            }

            return returnLines;
        }

        public int GetAreaItemLineCount()
        {
            List<SnagListInspectionLine> returnLines = GetLinesByType(EnumSnagListInspectionLineType.AreaItem);
            return returnLines.Count;
        }

        /// <summary>
        /// An item counts as complete once OptionSelected is non-zero; remarks or a damage number
        /// alone do not count. Example: three item lines with options 1, 0 and 2 give 2.
        /// </summary>
        public int GetCompleteAreaItemLineCount()
        {
            List<SnagListInspectionLine> returnLines = GetLinesByType(EnumSnagListInspectionLineType.AreaItem);
            int countComplete = 0;
            foreach(var il in returnLines)
            {
                if (il.OptionSelected != 0)
                {
                    countComplete += 1;
                }
            }
            return countComplete;
        }

        /// <summary>
        /// Returns Created when there are no lines and Completed when the Completed flag is set.
        /// Otherwise it returns InProgress if any AreaItem line has an option, a remark or a damage
        /// number, and Created if none does. Area lines are never consulted.
        /// </summary>
        public EnumSnagListInspectionStatus DetermineStatus()
        {
            EnumSnagListInspectionStatus inspStatus = EnumSnagListInspectionStatus.Created;

            // Requires SnagListInspectionLines to be non-null; the lookup methods tolerate a null
            // list, but this method reads Count directly.
            if (SnagListInspectionLines.Count > 0)
            {
                // With Completed set, the line contents are ignored, even if no item has been
                // answered.
                if (Completed == false)
                {
                    List<SnagListInspectionLine> returnLines = GetLinesByType(EnumSnagListInspectionLineType.AreaItem);
                    foreach (var il in returnLines)
                    {
                        // Remarks must not be null here, since its Length is read; a single
                        // filled-in item is enough for InProgress.
                        if (il.OptionSelected != 0 || il.Remarks.Length > 0 || il.DamageNumber > 0)
                        {
                            inspStatus = EnumSnagListInspectionStatus.InProgress;
                        }
                    }
                }
                else
                {
                    inspStatus = EnumSnagListInspectionStatus.Completed;
                }
            }

            return inspStatus;
        }
    }

}
