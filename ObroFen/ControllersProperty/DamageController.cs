/*
 * Manages damage records for an item in a data set: listing, fetching, recording, updating and
 * deleting them. Recording a damage can trigger one follow-up step. That step is either a work
 * order that also marks the damage repaired, or a one-time additional cost on the damage's
 * reservation. The new damage number is reported back only once that step also succeeds. Every
 * action first resolves the data set and refuses those without UsesZalvovia, reporting errors
 * through ResponseStatus or the model's Response.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Property;


using System.Net.Http;
using System.Web.Http;





namespace ObroFen.ControllersProperty
{
	[RoutePrefix("api/damages")]
	[Authorize]
	public class DamageController : ApiController
	{
		/// <summary>
		/// Creates a work order with a single line costing the damage's BillAmount, due on the date
		/// part of WorksOrderDueDate. Only if that save succeeds does it flag the damage as
		/// repaired through its DamageNumber. Because the repaired flag is set here, a later Put
		/// sees Repaired and does not create a second work order.
		/// </summary>
		private ResponseStatus GenerateWorkOrder(string dataSetCode, string itemCode, Damage damage)
		{
			WorkOrderHeaderTable WorkOrderHeaderTable = new WorkOrderHeaderTable(dataSetCode);
			WorkOrderHeader workOrderHeader = new WorkOrderHeader()
			{
				SupplierID = damage.WorksOrderSupplierCode,
				ItemID = itemCode,
				DueDate = damage.WorksOrderDueDate.Date
			};
			workOrderHeader.WorkOrderLines.Add(new WorkOrderLine()
			{
				DamageID = damage.DamageID,
				Cost = damage.BillAmount
			});
			ResponseStatus responseStatus = WorkOrderHeaderTable.SaveNewWorkOrder(workOrderHeader);
			if (responseStatus.RequestSuccessful)
			{
				DamagesTable DamagesTable = new DamagesTable(dataSetCode);
				responseStatus = DamagesTable.UpdateDamageRepaired(damage.DamageNumber, true);
			}
			return responseStatus;
		}

		/// <summary>
		/// Charges a damage to its reservation as a one-time additional cost of quantity 1 at
		/// BillAmount, under the damage's rate code. The parameters, the rate and the booking are
		/// looked up in turn, each needing the previous one to succeed. Only the final Save result
		/// is returned, so when a lookup fails the caller gets the status constructed at the start
		/// of this method.
		/// </summary>
		private ResponseStatus BillDamage(string dataSetCode, Damage damage)
		{
			ResponseStatus responseStatus = new ResponseStatus();
			ParameterTableProperty ParameterTableProperty = new ParameterTableProperty(dataSetCode);
			ZalvoviaParameters zalvoviaParameter = ParameterTableProperty.GetZalvoviaParameters();
			if (zalvoviaParameter.Response.RequestSuccessful)
			{
				RateTable RateTable = new RateTable(dataSetCode, zalvoviaParameter);
				Rate rateByCode = RateTable.GetRateByCode(damage.RateCode);
				if (rateByCode.Response.RequestSuccessful)
				{
					BookingTable BookingTable = new BookingTable(dataSetCode);
					Booking bookingByNumber = BookingTable.GetBookingByNumber(damage.ReservationNum);
					if (bookingByNumber.Response.RequestSuccessful)
					{
						ReservationAddCostsTable ReservationAddCostsTable = new ReservationAddCostsTable(dataSetCode, damage.ReservationNum, bookingByNumber);
						ReservationAddCostsTable.Add(EnumAddCostType.OneTime, rateByCode, 1, damage.BillAmount, "");
						responseStatus = ReservationAddCostsTable.Save();
					}
				}
			}
			return responseStatus;
		}

		[HttpGet]
		[Route("{dataSetCode}/{damageFilter}/{itemCode}")]
		public Damages Get(string dataSetCode, EnumDamageStatus damageFilter, string itemCode)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Damages damage = new Damages();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DamagesTable DamagesTable = new DamagesTable(zalvoviaDataSet);
					damage = DamagesTable.GetDamages(damageFilter, itemCode);
				}
				else
				{
					damage.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				damage.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return damage;
		}

		[HttpGet]
		[ActionName("GetDamageRecordOnly")]
		[Route("GetDamageRecordOnly/{dataSetCode}/{damageNumber:int}/")]
		public Damage GetDamageRecordOnly(string dataSetCode, int damageNumber)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Damage damage = new Damage();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DamagesTable DamagesTable = new DamagesTable(zalvoviaDataSet);
					damage = DamagesTable.GetDamageRecordOnly(damageNumber);
				}
				else
				{
					damage.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				damage.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return damage;
		}

		[HttpGet]
		[ActionName("GetDamageByNumber")]
		[Route("GetDamageByNumber/{dataSetCode}/{itemCode}/{damageNumber:int}/")]
		public Damage GetDamageByNumber(string dataSetCode, string itemCode, int damageNumber)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Damage damage = new Damage();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DamagesTable DamagesTable = new DamagesTable(zalvoviaDataSet);
					damage = DamagesTable.GetDamageByNumber(itemCode, damageNumber);
				}
				else
				{
					damage.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				damage.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return damage;
		}

		[HttpPost]
		[Route("{dataSetCode}/{itemCode}")]
		public ResponseStatus Post(string dataSetCode, string itemCode, Damage damage)
		{
			ResponseStatus responseStatus;
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			if (zalvoviaDataSet == null)
			{
				responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			else if (zalvoviaDataSet.UsesZalvovia)
			{
				DamagesTable DamagesTable = new DamagesTable(zalvoviaDataSet);
				responseStatus = DamagesTable.RecordDamage(itemCode, damage);
				if (responseStatus.RequestSuccessful)
				{
					// GenerateWorkOrder passes damage.DamageNumber to UpdateDamageRepaired, so the
					// new record ID is copied into the damage before any follow-up step runs.
					int newRecordID = responseStatus.NewRecordID;
					damage.DamageNumber = newRecordID;
					// A work order is made only when CreateWorksOrder is set and a supplier code
					// is given. Otherwise a BillStatus of 1 routes the damage through BillDamage,
					// and any other value just reports the new number.
					if (!damage.CreateWorksOrder || damage.WorksOrderSupplierCode.Length <= 0)
					{
						if (damage.BillStatus != 1)
						{
							responseStatus.NewDamageNumber = newRecordID;
						}
						else
						{
							// This replaces the RecordDamage status, so if billing fails the
							// caller receives the billing error and no NewDamageNumber, even
							// though the damage row was already saved.
							responseStatus = this.BillDamage(dataSetCode, damage);
							if (responseStatus.RequestSuccessful)
							{
								responseStatus.NewDamageNumber = newRecordID;
							}
						}
					}
					else
					{
						responseStatus = this.GenerateWorkOrder(dataSetCode, itemCode, damage);
						if (responseStatus.RequestSuccessful)
						{
							responseStatus.NewDamageNumber = newRecordID;
						}
					}
				}
			}
			else
			{
				responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
			}
			return responseStatus;
		}

		[HttpPut]
		[Route("{dataSetCode}/{itemCode}/{damageNumber:int}")]
		public ResponseStatus Put(string dataSetCode, string itemCode, int damageNumber, Damage damage)
		{
			ResponseStatus responseStatus;
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			if (zalvoviaDataSet == null)
			{
				responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			else if (zalvoviaDataSet.UsesZalvovia)
			{
				DamagesTable DamagesTable = new DamagesTable(zalvoviaDataSet);
				responseStatus = DamagesTable.UpdateDamage(damageNumber, damage);
				// After a successful update, a work order is considered only when the submitted
				// damage asks for one and gives a supplier code.
				if (responseStatus.RequestSuccessful && damage.CreateWorksOrder && damage.WorksOrderSupplierCode.Length > 0)
				{
					Damage damageByNumber = DamagesTable.GetDamageByNumber(itemCode, damageNumber);
					// The stored record is reloaded for this check. A damage already repaired or
					// with a nonzero WOHNumber gets no new work order, and the update's own status
					// is returned.
					if (!damageByNumber.Repaired && damageByNumber.WOHNumber == 0)
					{
						responseStatus = this.GenerateWorkOrder(dataSetCode, itemCode, damage);
					}
				}
			}
			else
			{
				responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
			}
			return responseStatus;
		}

		[HttpDelete]
		[Route("{dataSetCode}/{itemCode}/{damageNumber:int}/")]
		public ResponseStatus Delete(string dataSetCode, string itemCode, int damageNumber)
		{
			ResponseStatus responseStatus;
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			if (zalvoviaDataSet == null)
			{
				responseStatus = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			else if (zalvoviaDataSet.UsesZalvovia)
			{
				// With KeepConnectionOpen set, the table's connection stays open across
				// DeleteDamage and is closed by the explicit call after it.
				DamagesTable damagesTable = new DamagesTable(zalvoviaDataSet)
				{
					KeepConnectionOpen = true
				};
				responseStatus = damagesTable.DeleteDamage(itemCode, damageNumber);
				damagesTable.CloseConnection();
			}
			else
			{
				responseStatus = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
			}
			return responseStatus;
		}
	}
}
