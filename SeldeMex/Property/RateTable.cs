/*
 * Reads rows of the Rates table into Rate objects, and each rate built gets the company tax flag
 * from the shared parameters object. GetAllRates returns the whole table ordered by code, and
 * GetRateByCode fetches one code through a parameterised query. Both return their result with the
 * query's ResponseStatus attached in Response, so callers check that status to learn whether the
 * read worked.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
  public class RateTable : ZalvoviaTable
  {
    /// <summary>
    /// Supplies the company-wide tax setting copied into every Rate this table reads.
    /// </summary>
    private readonly ZalvoviaParameters _zalvoviaParameters;

    public RateTable( string dataSetCode, ZalvoviaParameters zalvoviaParameters ) : base( dataSetCode )
    {
      _zalvoviaParameters = zalvoviaParameters;
    }

    public RateTable( ZalvoviaDataSet zalvoviaDataSet, ZalvoviaParameters zalvoviaParameters) : base(zalvoviaDataSet)
    {
      _zalvoviaParameters = zalvoviaParameters;
    }

    /// <summary>
    /// Maps one Rates row to a Rate; the Rate column fills RateAmount and AllowTax fills
    /// RateAllowsTax, each through TryParseHelper.
    /// </summary>
    private Rate GetInstanceFromRow( System.Data.DataRow row )
    {
      var rateObj = new Rate()
      {
        Code = TryParseHelper.TryParseString(row[ "Code" ]),
        Description = TryParseHelper.TryParseString(row[ "Description" ]),
        RateAmount = TryParseHelper.TryParseDouble(row[ "Rate" ]),
        RateAllowsTax = TryParseHelper.TryParseBool(row[ "AllowTax" ]),
        TaxCode = TryParseHelper.TryParseInt(row[ "TaxCode" ]),
        CompanyAllowsTax = _zalvoviaParameters.CompanyAllowsTax
      };

      return rateObj;
    }

    public Rates GetAllRates()
    {
      var query = "SELECT * FROM Rates ORDER BY Code";

      System.Data.DataTable dataTable;
      ResponseStatus responseStatus;

      dataTable = GetRows( query, null, out responseStatus );

      var rates = new Rates();

      // If the query fails, the Rates object keeps an empty RateList but still carries the failing
      // status.
      if ( responseStatus.RequestSuccessful )
      {
        foreach ( System.Data.DataRow dataRow in dataTable.Rows )
        {
          var rate = GetInstanceFromRow( dataRow );
          rates.RateList.Add( rate );
        }
      }

      rates.Response = responseStatus;

      return rates;
    }

    public Rate GetRateByCode( string code )
    {
      var query = "SELECT * FROM Rates WHERE Code = @code";

      var paramList = new List<Parameter>();
      var param = new Parameter( "code", code, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      System.Data.DataTable dataTable;
      ResponseStatus responseStatus;

      dataTable = GetRows( query, paramList, out responseStatus );

      var rate = new Rate();

      // Only the first returned row is mapped; on failure the blank Rate created above is returned
      // with the status.
      if ( responseStatus.RequestSuccessful )
      {
        rate = GetInstanceFromRow( dataTable.Rows[ 0 ] );
      }

      rate.Response = responseStatus;

      return rate;
    }
  }
}
