/*
 * Loads, validates, inserts and updates work order headers, and keeps their lines and linked
 * damage records in step. A read maps a row into a WorkOrderHeader and can pull its lines through
 * the owned WorkOrderLineTable, then recalculate totals. A save validates the header and every
 * line first, writes the header with parameters from GetParameters, then writes each line and
 * marks its damage repaired with the line's damage description through the owned DamagesTable. An
 * update first marks the stored lines' damages as not repaired and deletes those lines, then
 * inserts the edited lines as new. A validation failure comes back as a ResponseStatus whose
 * ResponseError holds the message.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
  public class WorkOrderHeaderTable : ZalvoviaTable
  {
    /// <summary>
    /// Both helper tables are built from the same data set code or data set as this table, so line
    /// and damage writes go to the same source as the header.
    /// </summary>
    private WorkOrderLineTable _workOrderLineTable;
    private DamagesTable _damagesTable;

    public WorkOrderHeaderTable( string dataSetCode ) : base( dataSetCode )
    {
      _workOrderLineTable = new WorkOrderLineTable( dataSetCode );
      _damagesTable = new DamagesTable( dataSetCode );
    }

    public WorkOrderHeaderTable( ZalvoviaDataSet zalvoviaDataSet ) : base( zalvoviaDataSet )
    {
      _workOrderLineTable = new WorkOrderLineTable( zalvoviaDataSet );
      _damagesTable = new DamagesTable( zalvoviaDataSet );
    }

    /// <summary>
    /// Maps one WorkOrderHeader row. InvDate, CompletedDate and CompletedTime become null when
    /// their text form is empty, and are parsed as dates otherwise.
    /// </summary>
    private WorkOrderHeader GetInstanceFromRow( System.Data.DataRow row )
    {
      var workOrderHeader = new WorkOrderHeader()
      {
        WONumber = TryParseHelper.TryParseInt(row[ "Number" ]),
        WODate = TryParseHelper.TryParseDate(row[ "Date" ]),
        SupplierID = TryParseHelper.TryParseString(row[ "SupplierID" ]),
        ItemID = TryParseHelper.TryParseString(row[ "ItemID" ]),
        InvNum = TryParseHelper.TryParseString(row[ "InvNum" ]),
        Source = TryParseHelper.TryParseString(row[ "Source" ]),
        PNNum = TryParseHelper.TryParseString(row[ "PNNum" ]),
        ServiceQuality = TryParseHelper.TryParseInt(row[ "ServiceQuality" ]),
        DueDate = TryParseHelper.TryParseDate(row[ "DueDate" ]),
        Comeback = TryParseHelper.TryParseBool(row[ "Comeback" ]),
        Remarks = TryParseHelper.TryParseString(row[ "Remarks" ]),
        WOSuppNotes = TryParseHelper.TryParseString(row[ "WOSuppNotes" ]),
        ProjectCode = TryParseHelper.TryParseString(row[ "ProjectCode" ]),
        TaxPerc = (float)TryParseHelper.TryParseDouble(row[ "TaxPerc" ]),
        OldTaxSystem = TryParseHelper.TryParseBool(row[ "OldTaxSystem" ]),
        TaxCode = TryParseHelper.TryParseInt(row[ "TaxCode" ]),
        XeroInvoiced = TryParseHelper.TryParseBool(row[ "XeroInvoiced" ])
      };

      if ( row[ "InvDate" ].ToString().Length == 0 )
      {
        workOrderHeader.InvoiceDate = null;
      }
      else
      {
        workOrderHeader.InvoiceDate = TryParseHelper.TryParseDate(row[ "InvDate" ]);
      }

      if ( row[ "CompletedDate" ].ToString().Length == 0 )
      {
        workOrderHeader.CompletedDate = null;
      }
      else
      {
        workOrderHeader.CompletedDate = TryParseHelper.TryParseDate(row[ "CompletedDate" ]);
      }

      if ( row[ "CompletedTime" ].ToString().Length == 0 )
      {
        workOrderHeader.CompletedTime = null;
      }
      else
      {
        workOrderHeader.CompletedTime = TryParseHelper.TryParseDate(row["CompletedTime"]);
      }

      // GetParameters stores an empty invoice number as "None", so reading turns that value back
      // into an empty string.
      if ( workOrderHeader.InvNum == "None" )
      {
        workOrderHeader.InvNum = "";
      }

      return workOrderHeader;
    }

    /// <summary>
    /// Returns an empty string when the header passes, or the message of the first rule it breaks.
    /// A new header must still have WONumber 0, an existing one must have a nonzero WONumber, and
    /// SupplierID and ItemID must not be empty. For example, newItem true with WONumber 15 gives
    /// "Work Order is not new."
    /// </summary>
    private string ValidateWorkOrderHeader( WorkOrderHeader workOrderHeader, bool newItem )
    {
      var validateResult = "";

      if ( newItem & workOrderHeader.WONumber != 0 )
      {
        validateResult = "Work Order is not new.";
      }
      else if ( !newItem & workOrderHeader.WONumber == 0 )
      {
        validateResult = "Work Order does not exist.";
      }
      else if ( workOrderHeader.SupplierID.Length == 0 )
      {
        validateResult = "Work Order supplier code is empty.";
      }
      else if ( workOrderHeader.ItemID.Length == 0 )
      {
        validateResult = "Work Order item code is empty.";
      }

      return validateResult;
    }

    /// <summary>
    /// Builds the parameter list shared by the INSERT and UPDATE statements. It also changes the
    /// header passed in: an empty InvNum becomes "None" and an empty Source becomes "Maintenance",
    /// and those values stay on the object after saving.
    /// </summary>
    private List<Parameter> GetParameters( WorkOrderHeader workOrderHeader )
    {
      var paramList = new List<Parameter>();

      // Dates are sent with their time part removed through .Date.
      var param = new Parameter( "woDate", workOrderHeader.WODate.Date, System.Data.SqlDbType.Date ); paramList.Add( param );
      param = new Parameter( "supplierID", workOrderHeader.SupplierID, System.Data.SqlDbType.VarChar ); paramList.Add( param );
      param = new Parameter( "itemID", workOrderHeader.ItemID, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      if ( workOrderHeader.InvNum.Length == 0 )
      {
        workOrderHeader.InvNum = "None";
      }

      param = new Parameter( "invNum", workOrderHeader.InvNum, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      if ( workOrderHeader.Source.Length == 0 )
      {
        workOrderHeader.Source = "Maintenance";
      }

      param = new Parameter( "source", workOrderHeader.Source, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      param = new Parameter( "pnNum", workOrderHeader.PNNum, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      // A null invoice date is sent as a null parameter value instead of a date.
      if ( workOrderHeader.InvoiceDate != null )
      {
        param = new Parameter( "invDate", ( (DateTime)workOrderHeader.InvoiceDate ).Date, System.Data.SqlDbType.DateTime );
        paramList.Add( param );
      }
      else
      {
        param = new Parameter( "invDate", null, System.Data.SqlDbType.DateTime );
        paramList.Add( param );
      }

      param = new Parameter( "serviceQuality", workOrderHeader.ServiceQuality, System.Data.SqlDbType.Int ); paramList.Add( param );
      param = new Parameter( "dueDate", workOrderHeader.DueDate.Date, System.Data.SqlDbType.DateTime ); paramList.Add( param );
      param = new Parameter( "comeback", workOrderHeader.Comeback, System.Data.SqlDbType.Bit ); paramList.Add( param );
      param = new Parameter( "remarks", workOrderHeader.Remarks, System.Data.SqlDbType.VarChar ); paramList.Add( param );

      if ( workOrderHeader.CompletedDate != null )
      {
        param = new Parameter( "completedDate", ( (DateTime)workOrderHeader.CompletedDate ).Date, System.Data.SqlDbType.DateTime );
        paramList.Add( param );
      }
      else
      {
        param = new Parameter( "completedDate", null, System.Data.SqlDbType.DateTime );
        paramList.Add( param );
      }

      // Only the hour, minute and second of CompletedTime are kept, placed on the fixed date
      // 1899-12-30. For example, 14:05:30.750 on any day is sent as 1899-12-30 14:05:30, so the
      // milliseconds are lost.
      if ( workOrderHeader.CompletedTime != null )
      {
        param = new Parameter( "completedTime", new DateTime( 1899, 12, 30,
          ( (DateTime)workOrderHeader.CompletedTime ).Hour,
          ( (DateTime)workOrderHeader.CompletedTime ).Minute,
          ( (DateTime)workOrderHeader.CompletedTime ).Second ), System.Data.SqlDbType.DateTime );

        paramList.Add( param );
      }
      else
      {
        param = new Parameter( "completedTime", null, System.Data.SqlDbType.DateTime );
        paramList.Add( param );
      }

      param = new Parameter( "woSuppNotes", workOrderHeader.WOSuppNotes, System.Data.SqlDbType.VarChar ); paramList.Add( param );
      param = new Parameter( "projectCode", workOrderHeader.ProjectCode, System.Data.SqlDbType.VarChar ); paramList.Add( param );
      param = new Parameter( "taxPerc", workOrderHeader.TaxPerc, System.Data.SqlDbType.Money ); paramList.Add( param );
      param = new Parameter( "oldTaxSystem", workOrderHeader.OldTaxSystem, System.Data.SqlDbType.Bit ); paramList.Add( param );
      param = new Parameter( "taxCode", workOrderHeader.TaxCode, System.Data.SqlDbType.Int ); paramList.Add( param );
      param = new Parameter( "xeroInvoiced", workOrderHeader.XeroInvoiced, System.Data.SqlDbType.Bit ); paramList.Add( param );

      // woNumber is added only for an existing header: the INSERT has no @woNumber placeholder,
      // while the UPDATE needs it in its WHERE clause.
      if ( workOrderHeader.WONumber != 0 )
      {
        param = new Parameter( "woNumber", workOrderHeader.WONumber, System.Data.SqlDbType.Int ); paramList.Add( param );
      }

      return paramList;
    }

    /// <summary>
    /// Reads one header by number and maps only the first row. Lines are loaded and totals
    /// recalculated only when loadLines is true and the mapped number is nonzero. On failure a
    /// blank WorkOrderHeader is returned carrying the failing status.
    /// </summary>
    public WorkOrderHeader GetWorkOrderByNumber( int workOrderNumber, bool loadLines )
    {
      var query = "SELECT * FROM WorkOrderHeader WHERE Number = @workOrderNumber";

      var paramList = new List<Parameter>();
      var param = new Parameter( "workOrderNumber", workOrderNumber, System.Data.SqlDbType.Int ); paramList.Add( param );

      System.Data.DataTable dataTable;
      ResponseStatus responseStatus;

      dataTable = GetRows( query, paramList, out responseStatus );

      var workOrderHeader = new WorkOrderHeader();

      if ( responseStatus.RequestSuccessful )
      {
        workOrderHeader = GetInstanceFromRow( dataTable.Rows[ 0 ] );

        if ( ( workOrderHeader.WONumber != 0 ) & loadLines )
        {
          _workOrderLineTable.GetWorkOrderLines( workOrderHeader );
          // Totals are recalculated after GetWorkOrderLines has replaced the line list, so they
          // reflect the lines just read.
          workOrderHeader.RecalculateTotals();
        }
      }

      workOrderHeader.Response = responseStatus;

      return workOrderHeader;
    }


    /// <summary>
    /// Inserts a new header and its lines. Nothing is written unless the header and every line pass
    /// validation; the check stops at the first failing line, and that line's message is returned.
    /// </summary>
    public ResponseStatus SaveNewWorkOrder( WorkOrderHeader workOrderHeader )
    {
      var responseStatus = new ResponseStatus();

      var validation = ValidateWorkOrderHeader( workOrderHeader, true );

      if ( validation.Length == 0 )
      {
        if ( workOrderHeader.WorkOrderLines.Count > 0 )
        {
          foreach ( var workOrderLine in workOrderHeader.WorkOrderLines )
          {
            validation = _workOrderLineTable.ValidateWorkOrderLine( workOrderLine );

            if ( validation.Length > 0 )
            {
              break;
            }
          }
        }

        if ( validation.Length == 0 )
        {
          // OUTPUT INSERTED.Number returns the number the database assigned, which is read back
          // below as NewRecordID.
          var query = "INSERT INTO WorkOrderHeader([Date], SupplierID, ItemID, InvNum, Source, PNNum, InvDate, ServiceQuality, DueDate, Comeback, Remarks" +
                ", CompletedDate, CompletedTime, WOSuppNotes, ProjectCode, TaxPerc, OldTaxSystem, TaxCode, XeroInvoiced) output INSERTED.Number VALUES (@woDate" +
                ", @supplierID, @itemID, @invNum, @source, @pnNum, @invDate, @serviceQuality, @dueDate, @comeback, @remarks, @completedDate, @completedTime" +
                ", @woSuppNotes, @projectCode, @taxPerc, @oldTaxSystem, @taxCode, @xeroInvoiced)";

          var paramList = GetParameters( workOrderHeader );
          responseStatus = SaveNewRecordIntScalar( query, paramList );

          if ( responseStatus.RequestSuccessful )
          {
            // Lines are written only when a nonzero new number came back. Each line takes that
            // number as its WorkOrderCode, and the header's WONumber is set only on this path.
            if ( ( responseStatus.NewRecordID != 0 ) && ( workOrderHeader.WorkOrderLines.Count > 0 ) )
            {
              workOrderHeader.WONumber = responseStatus.NewRecordID;

              foreach ( var workOrderLine in workOrderHeader.WorkOrderLines )
              {
                workOrderLine.WorkOrderCode = workOrderHeader.WONumber;
                // responseStatus is replaced by each line's save result, so the returned status is
                // that of the last line saved rather than the header insert.
                responseStatus = _workOrderLineTable.SaveNewWorkOrderLine( workOrderLine );

                if ( responseStatus.RequestSuccessful )
                {
                  // Damage updates run only for lines whose insert succeeded, using the
                  // DamageNumber and LineDamageDescription already on the line.
                  _damagesTable.UpdateDamageRepaired( workOrderLine.DamageNumber, true );
                  _damagesTable.UpdateDamageDescription( workOrderLine.DamageNumber, workOrderLine.LineDamageDescription );
                }
              }
            }
          }
        }
        else
        {
          responseStatus.ResponseError = validation;
        }
      }
      else
      {
        responseStatus.ResponseError = validation;
      }

      return responseStatus;
    }

    /// <summary>
    /// Updates an existing header and replaces all its lines. dbWorkOrderHeader is the stored
    /// version whose lines are removed; workOrderHeader holds the edited values and the lines to
    /// write.
    /// </summary>
    public ResponseStatus UpdateExistingWorkOrder( WorkOrderHeader dbWorkOrderHeader, WorkOrderHeader workOrderHeader )
    {
      var responseStatus = new ResponseStatus();

      var validation = ValidateWorkOrderHeader( workOrderHeader, false );

      if ( validation.Length == 0 )
      {
        if ( workOrderHeader.WorkOrderLines.Count > 0 )
        {
          foreach ( var workOrderLine in workOrderHeader.WorkOrderLines )
          {
            validation = _workOrderLineTable.ValidateWorkOrderLine( workOrderLine );

            if ( validation.Length > 0 )
            {
              break;
            }
          }
        }

        if ( validation.Length == 0 )
        {
          var query = "UPDATE WorkOrderHeader SET [Date] = @woDate, SupplierID = @supplierID, ItemID = @itemID, InvNum = @invNum, Source = @source, PNNum = @pnNum" +
                      ", InvDate = @invDate, ServiceQuality = @serviceQuality, DueDate = @dueDate, Comeback = @comeback, Remarks = @remarks, CompletedDate = @completedDate" +
                      ", CompletedTime = @completedTime, WOSuppNotes = @woSuppNotes, ProjectCode = @projectCode, TaxPerc = @taxPerc, OldTaxSystem = @oldTaxSystem, TaxCode = @taxCode" +
                      ", XeroInvoiced = @xeroInvoiced WHERE [Number] = @woNumber";

          var paramList = GetParameters( workOrderHeader );

          // ModifyRows runs the UPDATE, and line changes follow only if it succeeds.
          responseStatus = ModifyRows( query, paramList );

          if ( responseStatus.RequestSuccessful )
          {
            // The stored lines' damages are marked not repaired before those lines are deleted,
            // and then the edited lines mark theirs repaired. As a result, a damage kept in both
            // ends up repaired, and one dropped from the work order ends up not repaired. The
            // delete uses the stored header's number.
            if ( dbWorkOrderHeader.WorkOrderLines.Count > 0 )
            {
              foreach ( var workOrderLine in dbWorkOrderHeader.WorkOrderLines )
              {
                _damagesTable.UpdateDamageRepaired( workOrderLine.DamageNumber, false );
              }

              _workOrderLineTable.DeleteWorkOrderLines( dbWorkOrderHeader.WONumber );
            }

            // Every edited line is inserted as new, even one that matched a stored line; when
            // there are lines, the returned status is that of the last line save.
            foreach ( var workOrderLine in workOrderHeader.WorkOrderLines )
            {
              workOrderLine.WorkOrderCode = workOrderHeader.WONumber;
              responseStatus = _workOrderLineTable.SaveNewWorkOrderLine( workOrderLine );

              if ( responseStatus.RequestSuccessful )
              {
                _damagesTable.UpdateDamageRepaired( workOrderLine.DamageNumber, true );
                _damagesTable.UpdateDamageDescription( workOrderLine.DamageNumber, workOrderLine.LineDamageDescription );
              }
            }
          }
        }
        else
        {
          responseStatus.ResponseError = validation;
        }
      }
      else
      {
        responseStatus.ResponseError = validation;
      }

      return responseStatus;
    }
  }
}
