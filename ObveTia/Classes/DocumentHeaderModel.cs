/*
 * Carries one document header and its lines: identifiers, customer or supplier codes, address and
 * message lines, salesman and cost codes, totals and the DocumentLineModel list. The constructor
 * sets every string to empty and every list to a new empty list, so callers can append or
 * enumerate without null checks; only Response starts null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class DocumentHeaderModel
    {
        public DocumentHeaderModel()
        {
            EvolutionInvoiceID = 0;
            // A new header defaults to a customer invoice, so DocumentType must be set for any
            // other kind of document.
            DocumentType = EnumDocumentType.CustomerInvoice;
            DocumentNumber = "";
            // The date is kept as a string, not a DateTime, so its format depends on whoever fills
            // it.
            DocumentDate = "";
            CustomerCode = "";
            SupplierCode = "";
            PostalAddress = new List<string>();
            DeliveryAddress = new List<string>();
            ContactPerson = "";
            MessageLines = new List<string>();
            OrderNumber = "";
            SalesManCode = "";
            SalesManDesc = "";
            CostCode = "";
            CostCodeDesc = "";
            UserID = 0;
            Status = "";
            Total = 0;
            TotalTax = 0;
            DocumentLines = new List<DocumentLineModel>();
            Response = null;
        }

        public int EvolutionInvoiceID { get; set; }
        public EnumDocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }
        public string DocumentDate { get; set; }
        public string CustomerCode { get; set; }
        public string SupplierCode { get; set; }
        public List<string> PostalAddress { get; set; }
        public List<string> DeliveryAddress { get; set; }
        public string ContactPerson { get; set; }
        public List<string> MessageLines { get; set; }
        public string OrderNumber { get; set; }
        public string SalesManCode { get; set; }
        public string SalesManDesc { get; set; }
        public string CostCode { get; set; }
        public string CostCodeDesc { get; set; }
        public int UserID { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Total and TotalTax start at zero and nothing in this class sums them from DocumentLines,
        /// so whoever changes the lines must update them.
        /// </summary>
        public double Total { get; set; }
        public double TotalTax { get; set; }
        public List<DocumentLineModel> DocumentLines { get; set; }
        public ResponseStatus Response { get; set; }
    }


}
