using ObveTia;
using System;
using System.Collections.Generic;
namespace ObveTia.Classes
{
    public class WorkOrderHeader
    {

        //Constructors
        public WorkOrderHeader()
        {
            WONumber = 0;
            // Defaults to today's date without time; DueDate below keeps the current time of day.
            WODate = System.DateTime.Now.Date; // Skip date since process adds this automatically
            SupplierID = ""; // Mandatory, no entity instance is returned though
            ItemID = ""; // Mandatory, no entity instance is returned though
            // The literal "None" is the default here, not an empty string.
            InvNum = "None"; // Skip it, process adds none automatically
            Source = "Maintenance";
            PNNum = "";
            InvoiceDate = null;
            ServiceQuality = 0;// Skip it, process adds this automatically
            // Due two days from construction, including the time of day.
            DueDate = System.DateTime.Now.AddDays(2);
            Comeback = false;
            Remarks = "";
            CompletedDate = null;
            CompletedTime = null;
            WOSuppNotes = "";
            ProjectCode = "";
            TaxPerc = 0;
            OldTaxSystem = false;
            TaxCode = 0;
            XeroInvoiced = false;
            WorkOrderLines = new List<WorkOrderLine>();
            Response = null;

        }

        /// <summary>
        /// True if any line already carries this damage number; use it to avoid adding a damage
        /// twice.
        /// </summary>
        public bool DamageExistsAsWOLine(int damageNumber)
        {
            bool damageExists = false;
            foreach (WorkOrderLine oWOLine in WorkOrderLines)
            {
                if (oWOLine.DamageNumber == damageNumber)
                {
                    damageExists = true;
                    break;
                }
            }
            return damageExists;
        }

        /// <summary>
        /// Rebuilds both totals from the lines; call it after any line Cost or tax changes, since
        /// the totals are never updated otherwise.
        /// </summary>
        public void RecalculateTotals()
        {
            Total = 0;
            TotalTax = 0;
            foreach(WorkOrderLine oWOL in WorkOrderLines)
            {
                // Cost is summed as given, so negative credit-note lines reduce the total.
                Total += oWOL.Cost;
                TotalTax += oWOL.LineTaxAmount;
            }
        }

        //Attributes
        public int WONumber { get; set; }
        public DateTime WODate { get; set; }
        public string SupplierID { get; set; }
        public string ItemID { get; set; }
        public string InvNum { get; set; }
        public string Source { get; set; }
        public string PNNum { get; set; }
        //Ignored in Process - only here for update purposes
        public DateTime? InvoiceDate { get; set; }
        //Ignored in Process - only here for update purposes
        public int ServiceQuality { get; set; }
        public DateTime DueDate { get; set; }
        public bool Comeback { get; set; }
        public string Remarks { get; set; }
        //Ignored in Process - only here for update purposes
        public DateTime? CompletedDate { get; set; }
        //Ignored in Process - only here for update purposes
        public DateTime? CompletedTime { get; set; }
        public string WOSuppNotes { get; set; }
        public string ProjectCode { get; set; }
        //Ignored - only for return purposes
        public float TaxPerc { get; set; }
        public bool OldTaxSystem { get; set; }
        public int TaxCode { get; set; }
        public bool XeroInvoiced { get; set; }
        public double Total { get; set; }
        public double TotalTax { get; set; }
        public List<WorkOrderLine> WorkOrderLines { get; set; } // Only here for updating purposes
        public ResponseStatus Response { get; set; }
    }
}
