/*
 * Reads, validates, inserts and deletes work order lines, each tied to one header by WorkOrderCode
 * and to one damage by DamageID. GetWorkOrderLines replaces a header's line list with the stored
 * lines, adding to each line the damage, part and damage-type details found for the header's item.
 * An insert first checks that DamageID is nonzero, and a delete removes all lines of one work
 * order at once.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
  public class WorkOrderLineTable : ZalvoviaTable
  {
    public WorkOrderLineTable( string dataSetCode ) : base( dataSetCode )
    { }

    public WorkOrderLineTable( ZalvoviaDataSet zalvoviaDataSet ) : base( zalvoviaDataSet )
    { }

    /// <summary>
    /// One parameter for each placeholder of the INSERT in SaveNewWorkOrderLine.
    /// </summary>
    private List<Parameter> GetParameters( WorkOrderLine workOrderLine )
    {
      var paramList = new List<Parameter>();
      var param = new Parameter( "damageID", workOrderLine.DamageID, System.Data.SqlDbType.Int ); paramList.Add( param );
      param = new Parameter( "workOrderCode", workOrderLine.WorkOrderCode, System.Data.SqlDbType.Int ); paramList.Add( param );
      param = new Parameter( "cost", workOrderLine.Cost, System.Data.SqlDbType.Money ); paramList.Add( param );
      param = new Parameter( "oldTaxSystem", workOrderLine.OldTaxSystem, System.Data.SqlDbType.Bit ); paramList.Add( param );
      param = new Parameter( "taxPerc", workOrderLine.TaxPerc, System.Data.SqlDbType.Money ); paramList.Add( param );
      param = new Parameter( "taxCode", workOrderLine.TaxCode, System.Data.SqlDbType.Int ); paramList.Add( param );

      return paramList;
    }

    /// <summary>
    /// Maps only the WorkOrderLines columns; the damage fields are filled afterwards by
    /// LoadLineDamageInfo.
    /// </summary>
    private WorkOrderLine GetInstanceFromRow( System.Data.DataRow row )
    {
      var workOrderLine = new WorkOrderLine()
      {
        DamageID = TryParseHelper.TryParseInt(row[ "DamageID" ]),
        WorkOrderCode = TryParseHelper.TryParseInt(row[ "WorkOrderCode" ]),
        Cost = TryParseHelper.TryParseDouble(row[ "Cost" ]),
        OldTaxSystem = TryParseHelper.TryParseBool(row[ "OldTaxSystem" ]),
        TaxPerc = (float)TryParseHelper.TryParseDouble(row[ "TaxPerc" ]),
        TaxCode = TryParseHelper.TryParseInt(row[ "TaxCode" ])
      };

      return workOrderLine;
    }

    /// <summary>
    /// Copies the damage details from the lookup row. The exclusive price is set to the line's
    /// Cost, and the line tax amount and percentage are reset to zero.
    /// </summary>
    private void SetLineDamageInfo( WorkOrderLine workOrderLine, System.Data.DataRow row )
    {
      workOrderLine.DamageNumber = TryParseHelper.TryParseInt(row[ "Number" ]);
      workOrderLine.LinePartID = TryParseHelper.TryParseInt(row[ "PartDamaged" ]);
      workOrderLine.LinePartDescription = TryParseHelper.TryParseString(row[ "PartDesc" ]);
      workOrderLine.LineTypeID = TryParseHelper.TryParseInt(row[ "TypeOfDamage" ]);
      workOrderLine.LineTypeDescription = TryParseHelper.TryParseString(row[ "TypeDesc" ]);
      workOrderLine.LineExclusivePrice = workOrderLine.Cost;
      workOrderLine.LineTaxAmount = 0;
      workOrderLine.LineTaxPerc = 0;
      workOrderLine.LineDamageDescription = TryParseHelper.TryParseString(row[ "Description" ]);
    }

    /// <summary>
    /// Looks up the line's damage for the given item. The UNION covers two sources: damages on
    /// bookings whose ItemCode matches, with EntryVacant false, and damages listed in DamagesVacant
    /// for the item, with EntryVacant true, where the LEFT JOIN makes the booking optional. Both
    /// sides filter on the line's DamageID.
    /// </summary>
    private void LoadLineDamageInfo( WorkOrderLine workOrderLine, string itemCode )
    {
      string query;

      query = "SELECT DOut.Number, DOut.PartDamaged, DOut.TypeOfDamage, (SELECT Description FROM Parts WHERE PartCode = DOut.PartDamaged)" +
              " As PartDesc, (SELECT Description FROM TypeDamage WHERE TypeCode = DOut.TypeOfDamage) As TypeDesc, DOut.ReservationNum," +
              " DOut.PartDamaged, DOut.Rate, DOut.BillStatus, DOut.Description FROM (SELECT D1.Number, D1.ReservationNum, D1.TypeOfDamage," +
              " D1.PartDamaged, D1.Rate, D1.BillStatus, D1.Description FROM Damages D1 INNER JOIN Bookings B1 ON D1.ReservationNum = B1.BookingNumber" +
              " WHERE B1.ItemCode = @itemCode AND D1.DamageId = @damageID" +
              " AND D1.EntryVacant = @entryVacantValueOne UNION SELECT D2.Number, DV.BillResNum, D2.TypeOfDamage, D2.PartDamaged, D2.Rate" +
              ", D2.BillStatus, D2.Description FROM ((Damages D2 INNER JOIN DamagesVacant DV ON D2.Number = DV.DamageNumber)" +
              " LEFT JOIN Bookings B2 ON B2.BookingNumber = DV.BillResNum) WHERE DV.ItemCode = @itemCode AND D2.EntryVacant = @entryVacantValueTwo" +
              " AND D2.DamageId = @damageID" +
              ") DOut";

      var paramList = new List<Parameter>();

      var param = new Parameter( "itemCode", itemCode, System.Data.SqlDbType.VarChar ); paramList.Add( param );
      param = new Parameter( "damageID", workOrderLine.DamageID, System.Data.SqlDbType.Int ); paramList.Add( param );
      // These two Bit values set which EntryVacant value each side of the UNION accepts.
      param = new Parameter( "entryVacantValueOne", false, System.Data.SqlDbType.Bit ); paramList.Add( param );
      param = new Parameter( "entryVacantValueTwo", true, System.Data.SqlDbType.Bit ); paramList.Add( param );


      System.Data.DataTable dataTable;
      ResponseStatus responseStatus;

      dataTable = GetRows( query, paramList, out responseStatus );

      // Details are applied only when exactly one row matches; with no match, several matches or a
      // failed query, the line keeps its current damage fields.
      if ( responseStatus.RequestSuccessful && dataTable.Rows.Count == 1 )
      {
        SetLineDamageInfo( workOrderLine, dataTable.Rows[ 0 ] );
      }
    }

    /// <summary>
    /// Returns an empty string for a valid line, or a message when DamageID is 0, which is the only
    /// rule checked.
    /// </summary>
    public string ValidateWorkOrderLine( WorkOrderLine workOrderLine )
    {
      var validateResult = "";

      if ( workOrderLine.DamageID == 0 )
      {
        validateResult = "Work order line damage ID is 0";
      }

      return validateResult;
    }

    /// <summary>
    /// Replaces the header's line list with a new one before reading the rows, so if the query
    /// fails the header is left with no lines rather than its old ones. Each row adds one damage
    /// lookup keyed by the header's ItemID.
    /// </summary>
    public void GetWorkOrderLines( WorkOrderHeader workOrderHeader )
    {
      string query;

      query = "SELECT WOL.* FROM WorkOrderLines WOL WHERE WOL.WorkOrderCode = @workOrderNumber";

      var paramList = new List<Parameter>();
      var param = new Parameter( "workOrderNumber", workOrderHeader.WONumber, System.Data.SqlDbType.Int ); paramList.Add( param );

      System.Data.DataTable dataTable;
      ResponseStatus responseStatus;

      dataTable = GetRows( query, paramList, out responseStatus );

      workOrderHeader.WorkOrderLines = new List<WorkOrderLine>();

      if ( responseStatus.RequestSuccessful )
      {
        foreach ( System.Data.DataRow dataRow in dataTable.Rows )
        {
          var workOrderLine = GetInstanceFromRow( dataRow );
          LoadLineDamageInfo( workOrderLine, workOrderHeader.ItemID );
          workOrderHeader.WorkOrderLines.Add( workOrderLine );
        }
      }
    }

    /// <summary>
    /// Validates before inserting; an invalid line is not written, and its message is returned in
    /// ResponseError.
    /// </summary>
    public ResponseStatus SaveNewWorkOrderLine( WorkOrderLine workOrderLine )
    {
      var responseStatus = new ResponseStatus();

      var validation = ValidateWorkOrderLine( workOrderLine );

      if ( validation.Length == 0 )
      {
        string query;

        query = "INSERT INTO WorkOrderLines(DamageID, WorkOrderCode, Cost, OldTaxSystem, TaxPerc, TaxCode) VALUES (@damageID, @workOrderCode, @cost" +
                ", @oldTaxSystem, @taxPerc, @taxCode)";

        var paramList = GetParameters( workOrderLine );
        responseStatus = ModifyRows( query, paramList );
      }
      else
      {
        responseStatus.ResponseError = validation;
      }

      return responseStatus;
    }

    /// <summary>
    /// Deletes all lines for the given work order number in one statement and returns the status
    /// from ModifyRows.
    /// </summary>
    public ResponseStatus DeleteWorkOrderLines( int workOrderNumber )
    {
      var query = "DELETE FROM WorkOrderLines WHERE WorkOrderCode = @workOrderNum";

      var paramList = new List<Parameter>();
      var param = new Parameter( "workOrderNum", workOrderNumber, System.Data.SqlDbType.Int ); paramList.Add( param );

      return ModifyRows( query, paramList );
    }
  }
}
