/*
 * Describes one extra contact person: an email address, phone numbers, five address lines and a
 * link to a customer, supplier or prospect code. The constructor blanks every string and clears
 * both flags, and leaves only Response null.
 */
using System;

namespace ObveTia.Classes
{
    public class AdditionalEmailModel
    {
        public AdditionalEmailModel()
        {
            this.Number = 0;
            this.EmailAddress = "";
            this.PersonDesc = "";
            this.Position = "";
            this.CustCode = "";
            this.SuppCode = "";
            this.ProspCode = "";
            this.Cell = "";
            this.Remarks = "";
            // Default and SendEmail both start false, so a new contact is neither the default
            // person nor marked for email until a caller sets them.
            this.Default = false;
            this.IdNumber = "";
            this.Address1 = "";
            this.Address2 = "";
            this.Address3 = "";
            this.Address4 = "";
            this.Address5 = "";
            this.Telephone = "";
            this.Fax = "";
            this.SendEmail = false;
        }

        public Int32 Number { get; set; }
        public String EmailAddress { get; set; }
        public String PersonDesc { get; set; }
        public String Position { get; set; }
        public String CustCode { get; set; }
        public String SuppCode { get; set; }
        public String ProspCode { get; set; }
        public String Cell { get; set; }
        public String Remarks { get; set; }
        public Boolean Default { get; set; }
        public String IdNumber { get; set; }
        public String Address1 { get; set; }
        public String Address2 { get; set; }
        public String Address3 { get; set; }
        public String Address4 { get; set; }
        public String Address5 { get; set; }
        public String Telephone { get; set; }
        public String Fax { get; set; }
        public Boolean SendEmail { get; set; }

        /// <summary>
        /// Response is the one member the constructor leaves unset, so it stays null until a result
        /// status is attached.
        /// </summary>
        public ResponseStatus Response { get; set; }
    }
}
