using System;

namespace ObveTia.Classes
{
    public class DocumentLineModel
    {
		#region Private Members
		/// <summary>
		/// Decimal places used when rounding line totals and tax.
		/// </summary>
		private const int CALCULATION_ACCURACY_DECIMALS = 4;
		#endregion


		public DocumentLineModel()
		{
            LineType = EnumDocumentLineType.InventoryItem;
            LineDescription = "";
			LineInventoryCode = "";
			LineMultiStoreCode = "";
			// Quantity defaults to 1, so a new line totals to its inclusive price.
			LineQuantity = 1;
			LineInclusivePrice = 0;
			LineTaxType = 0;
			LineTaxPerc = 0;
			LineTaxAmount = 0;
		}

		/// <summary>
		/// Tax for the whole line, as per-unit tax times quantity. Example: 13.0435 x 3 = 39.1305.
		/// </summary>
		public double GetLineTaxTotal()
		{
			return Math.Round(LineTaxAmount * LineQuantity, CALCULATION_ACCURACY_DECIMALS);
		}

		/// <summary>
		/// Inclusive total for the whole line. Example: 100 x 3 = 300.
		/// </summary>
		public double GetLineInclTotal()
		{
			return Math.Round(LineInclusivePrice * LineQuantity, CALCULATION_ACCURACY_DECIMALS);
		}

		/// <summary>
		/// Returns the tax percentage as a whole number. Values above 100 are divided by 100 first,
		/// so 1500 gives 15 and 14.6 gives 15.
		/// </summary>
		public double GetLineTaxPercFormatted()
		{
			// Pastel stores the percentage's as whole numbers,
			// but very old data may have fractions, which makes calling round produce wildly
			// inconsistent results. What we want though is consistency, so we use the same mehodology
			// Pastel uses, and that is to round all percentages to full numbers.

            if(LineTaxPerc > 100) // actual full percentage might have been stored.
            {
                return Math.Round(LineTaxPerc / 100);
            }

            return Math.Round(LineTaxPerc);
		}

		/// <summary>
		/// Works the tax out of the VAT-inclusive price. Example: price 115 at 15% gives 115 x 15 /
		/// 115 = 15. A zero or negative price sets the tax to 0.
		/// </summary>
		public void RecalculateTax()
		{
			if(LineInclusivePrice > 0)
			{
			    double intLinePerc = GetLineTaxPercFormatted();
					
			    // This is per-unit tax; GetLineTaxTotal multiplies it by quantity.
			    LineTaxAmount = Math.Round(LineInclusivePrice * intLinePerc / (100 + intLinePerc), CALCULATION_ACCURACY_DECIMALS);
            }
            else
            {
				LineTaxAmount = 0;
            }


		}
		



		public EnumDocumentLineType LineType { get; set; }
		public string LineDescription { get; set; }
		public string LineInventoryCode { get; set; }
		public string LineMultiStoreCode { get; set; }
		public double LineQuantity { get; set; }
		public double LineInclusivePrice { get; set; }
		public int LineTaxType { get; set; }
		public double LineTaxPerc { get; set; }
		public double LineTaxAmount { get; set; }
	}


}
