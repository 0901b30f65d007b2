/*
 * Holds one cost code with its description and a Blocked flag; a new code starts unblocked, with
 * empty strings and a null Response.
 */
using System;

namespace ObveTia.Classes
{
    public class CostCodeModel
    {
        public CostCodeModel()
        {
            this.Code = "";
            this.Description = "";
            this.Blocked = false;
            this.Response = null;
        }

        public String Code { get; set; }
        public String Description { get; set; }
        public Boolean Blocked { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
