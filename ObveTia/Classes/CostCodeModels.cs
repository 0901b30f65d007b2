/*
 * Wraps a list of cost codes with a status; the list starts empty, never null, and Response starts
 * null.
 */
using System.Collections.Generic;

namespace ObveTia.Classes
{
    public class CostCodeModels
    {
        public CostCodeModels()
        {
            this.CostCodeModelList = new List<CostCodeModel>();
            this.Response = null;
        }

        public List<CostCodeModel> CostCodeModelList { get; set; }

        public ResponseStatus Response { get; set; }
    }
}
