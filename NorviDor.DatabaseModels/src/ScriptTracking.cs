/*
 * Stores per-patient script tracking rows through Castle ActiveRecord and keeps them in step with
 * records that come from a dispense feed. AddScriptToTrack is the main entry point. It looks up
 * the row for a patient and script number, then either creates a row in status New or moves the
 * existing row's status, quantities and dispense details according to the incoming dispense
 * status. It saves only when some field actually changed. SmartSave allocates the key from
 * KeyKeeper on first save and updates otherwise. The static finders query the same table by
 * patient, script, drug code, date or status, and the two constant classes hold the codes stored
 * in the status columns.
 */
using Castle.ActiveRecord;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NLog;
using NorviDor.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviDor.DatabaseModels
{
	[ActiveRecord("SCRIPT_TRACKING")]
	public class ScriptTracking : ActiveRecordBase
	{
		private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The key is supplied by the application, not the database; a value of 0 means the row has
		/// not been stored yet, and SmartSave fills it in.
		/// </summary>
		[PrimaryKey(PrimaryKeyType.Assigned, "TRACKING_ID")]
		public int ID { get; set; }

		[Property("PAT_NUM")]
		public int PatientID { get; set; }

		[Property("EXTERNAL_PAT_NUM")]
		public long ExternalPatientID { get; set; }

		[Property("SCRIPT_NUM")]
		public long ScriptNumber { get; set; }

		/// <summary>
		/// Holds ScriptTrackingStatus codes; AddScriptToTrack moves it between New, Active,
		/// QuantityChanged, Cancelled and Ceased.
		/// </summary>
		[Property("SCRIPT_STATUS")]
		public string Status { get; set; }

		/// <summary>
		/// Read and changed by AddScriptToTrack only while Status is Ceased; a cancellation then
		/// moves this field to Cancelled or Ceased and leaves Status as it is.
		/// </summary>
		[Property("SCRIPT_OLD_STATUS")]
		public string OldStatus { get; set; }

        /// <summary>
        /// Holds DispenseSystemStatus codes taken from the feed's status argument, or ScriptOwing
        /// for owing scripts created new.
        /// </summary>
        [Property("DISPENSE_STATE")]
        public string DispenseStatus { get; set; }

        [Property("DRUG_CODE")]
        public string DrugCode { get; set; }

        [Property("DATE_DISPENSED")]
        public DateTime? DateDispensed { get; set; }

        [Property("DATE_MODIFIED")]
        public DateTime? DateModified { get; set; }

        [Property("QUANTITY")]
		public double Quantity { get; set; }

		/// <summary>
		/// Set to the incoming quantity once a row is past New, while Quantity keeps the earlier
		/// value; New rows overwrite Quantity and reset this to 0.
		/// </summary>
		[Property("NEW_QUANTITY")]
		public double NewQuantity { get; set; }

		[Property("SUBST_DRUG_CODE", Length = 32)]
		public string SubstitutedByDrugCode { get; set; }

		[Property("CALC_SCRIPT_NUM", Length = 20)]
		public string CalculatedScriptNumber { get; set; }

		[Property("MAX_DISPENSE")]
		public int MaxDispense { get; set; }

		[Property("DISPENSE_NUM")]
		public int DispenseNum { get; set; }

		[Property("DIR")]
		public string Dir { get; set; }

		/// <summary>
		/// AddScriptToTrack copies the feed's otherStatus here; the values "P" and "V" are recorded
		/// without touching quantities or Status.
		/// </summary>
		[Property("IMPORT_STATE")]
		public string OtherStatus { get; set; }

		[Property("EXPIRY_DATE")]
		public DateTime? ExpiryDate { get; set; }

		[Property("ISREG24")]
		public bool IsReg24 { get; set; }

		
		public ScriptTracking() { }

		public string NativeScriptNumberOrCalculated
		{
			get
			{
				// Falls back to the numeric script number when no calculated number was stored:
				// with CalculatedScriptNumber "0" and ScriptNumber 12345, the result is "12345".
				if (string.IsNullOrEmpty(CalculatedScriptNumber) || CalculatedScriptNumber.Equals("0"))
					return this.ScriptNumber.ToString();
				return CalculatedScriptNumber;
			}
		}

        public int SmartSave()
        {
            // CreateAndFlush and UpdateAndFlush write at once instead of waiting for session end,
            // so the returned ID refers to a stored row.
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_SCRIPT_TRACKING);
                this.CreateAndFlush();
            }
            else
                this.UpdateAndFlush();
            return ID;
        }

		public static ScriptTracking[] FindAll()
		{
			// Results are sorted by patient, then by ascending script number.
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				new Order[] { Order.Asc("PatientID"), Order.Asc("ScriptNumber") }
				);
		}

		public static ScriptTracking[] FindByDate( DateTime dt )
		{
			// Ge keeps rows dispensed at or after dt; rows with no DateDispensed never match.
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				new Order[] { Order.Asc("PatientID"), Order.Asc("ScriptNumber") },
				Restrictions.Ge("DateDispensed", dt)
				);
		}

		public static ScriptTracking[] FindByDate( int patNum, DateTime dt )
		{
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				new Order[] { Order.Asc("PatientID"), Order.Asc("ScriptNumber") },
				Restrictions.And(Restrictions.Eq("PatientID", patNum), Restrictions.Ge("DateDispensed", dt))
				);
		}

		public static ScriptTracking[] FindByDateRange(DateTime dtFrom, DateTime dtTo)
		{
			// Between includes both ends of the range; unlike the other finders, script numbers
			// within each patient come out in descending order.
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				new Order[] { Order.Asc("PatientID"), Order.Desc("ScriptNumber") },
				Restrictions.Between("DateDispensed", dtFrom, dtTo)
				);
		}

		public static ScriptTracking[] FindByDateRangeForST(DateTime dtFrom, DateTime dtTo)
		{
			// Both criteria must hold: dispensed within the range and in one of four statuses.
			// Active rows are left out.
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				new Order[] { Order.Asc("PatientID"), Order.Desc("ScriptNumber") },
				Restrictions.Between("DateDispensed", dtFrom, dtTo),
				Restrictions.Disjunction()
                .Add(Restrictions.Eq("Status", ScriptTrackingStatus.Cancelled))
                .Add(Restrictions.Eq("Status", ScriptTrackingStatus.QuantityChanged))
                .Add(Restrictions.Eq("Status", ScriptTrackingStatus.Ceased))
                .Add(Restrictions.Eq("Status", ScriptTrackingStatus.New))		// N - new, can be changed
				);
		}

		public static ScriptTracking FindByID(int id)
		{
			return (ScriptTracking)FindFirst(typeof(ScriptTracking),
				Restrictions.Eq("ID", id)
				);
		}

		public static ScriptTracking FindByScriptNumber(long scritNum)
		{
			// FindFirst applies no ordering, so if several patients share a script number, any one
			// of them may come back; null when there is none.
			return (ScriptTracking)FindFirst(typeof(ScriptTracking),
				Restrictions.Eq("ScriptNumber", scritNum)
				);
		}

		public static ScriptTracking[] FindByPatientDrugCode(int patNum, string dcode)
		{
			// A row matches whether the code is its prescribed drug or the drug substituted for
			// it.
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				Restrictions.And(Restrictions.Eq("PatientID", patNum), Restrictions.Or(Restrictions.Eq("DrugCode", dcode), Restrictions.Eq("SubstitutedByDrugCode", dcode)))
				);
		}

		/// <summary>
		/// Collects the patient's rows for dcode and for every other drug with the same generic
		/// code. Example: if drugs A and B share a generic code, asking for A returns A's rows
		/// followed by B's. The preloaded list is used instead of queries only when it is
		/// non-empty. It is filtered on DrugCode alone, while the query path also matches
		/// SubstitutedByDrugCode.
		/// </summary>
		public static List<ScriptTracking> FindByPatientGenericDrugCode(int patNum, string dcode, List<ScriptTracking> preloadedScrt = null)
		{
			List<ScriptTracking> ret = new List<ScriptTracking>();

			ScriptTracking[] list;
			if (preloadedScrt != null && preloadedScrt.Count > 0)
			{
				list = preloadedScrt.Where(x => x.PatientID == patNum && x.DrugCode == dcode).ToArray();
			}
			else
			{
				list = FindByPatientDrugCode(patNum, dcode);
			}
            
			if (list.Length > 0)
			{
				ret.AddRange(list);
			}
			
			Drug d = Drug.FindByCodeCaching(dcode);
			// Without a drug record or a generic code, only the direct matches are returned.
			if (d != null && !string.IsNullOrEmpty(d.GenericCode))
			{
				Drug[] drugList = Drug.FindByGenericCode(d.GenericCode);
				if (drugList.Length > 0)
				{
					foreach (Drug d2 in drugList)
					{
						// Skips dcode itself, whose rows were already added above, so they are not
						// added twice.
						if (d2.Code != dcode)
						{
                            if (preloadedScrt != null && preloadedScrt.Count > 0)
                            {
                                list = preloadedScrt.Where(x => x.PatientID == patNum && x.DrugCode == d2.Code).ToArray();
                            }
                            else
                            {
                                list = FindByPatientDrugCode(patNum, d2.Code);
                            }

                            if (list.Length > 0)
                            {
                                ret.AddRange(list);
                            }
                        }
					}
				}
			}

			return ret;
		}

        // find tracking script by patient id
        public static List<ScriptTracking> FindByPatientId(int patId)
        {
            // Unlike FindByPatient this returns a List, which is empty when the patient has no
            // rows.
            ScriptTracking[] list = (ScriptTracking[])FindAll(typeof(ScriptTracking),
                Restrictions.Eq("PatientID", patId));

            var ret = new List<ScriptTracking>();
            if (list.Length > 0)
            {
                ret.AddRange(list);
            }

            return ret;
        }

        public static ScriptTracking[] FindByPatient(int patNum)
		{
			logger.Debug("FindByPatient, patNum={0}", patNum);
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				Restrictions.Eq("PatientID", patNum)
				);
		}

		public static ScriptTracking[] FindByPatientScript(int patNum, long scriptNum)
		{
			logger.Debug("FindByPatientScript, patNum={0}, scriptNum={1}", patNum, scriptNum);
			return (ScriptTracking[])FindAll(typeof(ScriptTracking),
				Restrictions.And(Restrictions.Eq("PatientID", patNum), Restrictions.Eq("ScriptNumber", scriptNum))
				);
		}

		public static ScriptTracking[] FindChanged() // changed but not imported to system
		{
            // Rows in status New are the ones still waiting to be imported.
            return (ScriptTracking[])FindAll(typeof(ScriptTracking),
                Restrictions.Eq("Status", ScriptTrackingStatus.New) 
            );
        }

		// based on ScriptNumber
		public static long GetPatientLastScript(int patNum)
		{
			long ret = 0;
			// Highest script number for the patient by descending sort; 0 when the patient has
			// none.
			ScriptTracking patLastScript = (ScriptTracking)FindFirst(typeof(ScriptTracking),
				new Order[] { Order.Desc("ScriptNumber") },
				Restrictions.Eq("PatientID", patNum)
				);
			if (patLastScript != null)
				ret = patLastScript.ScriptNumber;

			return ret;
		}

		/// <summary>
		/// Returns true only when a new row is created. Updating an existing row, ignoring the call
		/// or finding nothing to change all return false.
		/// </summary>
		public static bool AddScriptToTrack(Patient p, long scriptNum, string drugCode, string status, DateTime dateDispensed,
            double qty, string substitutedByDrugCode, string calculatedScriptNumber, int maxDisp, int dispNo, bool addOnly, string direction, 
            string otherStatus = null, DateTime? expiryDate = null,
            bool isOwing = false,
            bool isReg24 = false)
		{
			logger.Debug("AddScriptToTrack, p={0}, scriptNum={1}, drugCode={2}, expiryDate={3}, status={4}", p.Id, scriptNum, drugCode, expiryDate, status);

			if (isReg24)
            {
				// Example: qty 30 with maxDisp 2 gives 30 * 3 = 90 before any comparison or
				// storage.
				qty = qty * (maxDisp+1);
            }

			// Only the first match is used if several rows share patient and script number.
			ScriptTracking[] scrptTrackList = FindByPatientScript(p.Id, scriptNum);

			// import script changed - track if needed
			if (scrptTrackList.Length > 0)
			{
				// With addOnly, an existing row is never modified.
				if (addOnly)
					return false;	// leave without update

				bool scriptChanged = false;
				ScriptTracking s = scrptTrackList[0];

				// set reg24
				s.IsReg24 = isReg24;

				// A cancellation never resets a row already in Cancelled; for Ceased rows it
				// changes OldStatus instead of Status.
				if (status == DispenseSystemStatus.Cancelled)
				{
					// Cancelled by pharmacist
					if (s.Status == ScriptTrackingStatus.New)
					{
						// Whether the script was already imported decides the outcome: Cancelled
						// with the new quantity if it was, otherwise Ceased with the quantity
						// overwritten.
						if (VPB_History.HasScriptImported(scriptNum.ToZ()))
						{
							s.Status = ScriptTrackingStatus.Cancelled;
							s.NewQuantity = qty;
						}
						else
						{
							// if the cancelled script is not processed in the Health System yet, we can mark it as Ceased
							s.Status = ScriptTrackingStatus.Ceased;
							s.Quantity = qty;
							s.NewQuantity = 0;
						}

						// An owing script ends up Ceased whatever the import check gave, and its
						// dispense status is marked Cancelled.
						if (isOwing)
						{
							s.DispenseStatus = DispenseSystemStatus.Cancelled;
							s.Status = ScriptTrackingStatus.Ceased; // override
						}

						scriptChanged = true;
					}
					else if (s.Status == ScriptTrackingStatus.Active || s.Status == ScriptTrackingStatus.QuantityChanged)
					{
						// Both branches end in Cancelled; only an owing Active row also has its
						// dispense status marked Cancelled.
						if (isOwing && s.Status == ScriptTrackingStatus.Active)
						{
							s.DispenseStatus = DispenseSystemStatus.Cancelled;
							s.Status = ScriptTrackingStatus.Cancelled;	// X - cancelled
						}
						else
						{
							s.Status = ScriptTrackingStatus.Cancelled;
						}
						s.NewQuantity = qty;
						scriptChanged = true;
					}
					else if (s.Status == ScriptTrackingStatus.Ceased)
					{
						if (s.OldStatus == ScriptTrackingStatus.New)
						{
                            if (VPB_History.HasScriptImported(scriptNum.ToZ()))
                            {
                                // Cancelled by pharmacist
                                s.OldStatus = ScriptTrackingStatus.Cancelled;
                                s.NewQuantity = qty;
                            }
                            else
                            {
                                // if the cancelled script is not processed in the Health System yet, we can mark it as Ceased
                                s.OldStatus = ScriptTrackingStatus.Ceased;
                                s.Quantity = qty;
                                s.NewQuantity = 0;
                            }
							scriptChanged = true;
						}
						else if (s.OldStatus == ScriptTrackingStatus.Active || s.OldStatus == ScriptTrackingStatus.QuantityChanged)
						{
							s.OldStatus = ScriptTrackingStatus.Cancelled;
							s.NewQuantity = qty;
							scriptChanged = true;
						}
					}
				} else if (status == DispenseSystemStatus.ScriptDeferred)
				{
					// Status is kept as it is. The quantity goes to Quantity for New rows and to
					// NewQuantity for Active or QuantityChanged rows. Because scriptChanged is set
					// for every status, a deferred record always refreshes DateModified and saves.
					if (s.Status == ScriptTrackingStatus.New)
					{
						s.Quantity = qty;
						s.NewQuantity = 0;
					}
					else if (s.Status == ScriptTrackingStatus.Active || s.Status == ScriptTrackingStatus.QuantityChanged)
					{
						s.NewQuantity = qty;
					}

					scriptChanged = true;
				}
				else
				{
					// if Not Cancelled or Ceased
					if (s.Status != ScriptTrackingStatus.Cancelled && s.Status != ScriptTrackingStatus.Ceased)
					{
						// Check the changes
						if (qty != s.Quantity && s.NewQuantity != qty)
						{
							if (s.Status == ScriptTrackingStatus.New)
							{
								s.Quantity = qty;
								s.NewQuantity = 0;
							}
							else
							{
								s.NewQuantity = qty;
								s.Status = ScriptTrackingStatus.QuantityChanged;
							}
							
							scriptChanged = true;
						}
						// Any other otherStatus value is handled like a quantity change; null is
						// compared like any other value, so going from "P" to null counts as a
						// change.
						if (otherStatus != s.OtherStatus)
						{
							if (otherStatus != "P" && otherStatus != "V")
							{
								if (s.Status == ScriptTrackingStatus.New)
								{
									s.Quantity = qty;
									s.NewQuantity = 0;
								}
								else
								{
									s.NewQuantity = qty;
									s.Status = ScriptTrackingStatus.QuantityChanged;
								}
							}
							s.OtherStatus = otherStatus;
							scriptChanged = true;
						}
					}
				}

				// For owing scripts a differing dispense status alone does not trigger an update;
				// when another field here differs, DispenseStatus is still overwritten with
				// status.
				if (s.DateDispensed != dateDispensed ||
					s.MaxDispense != maxDisp ||
					s.DispenseNum != dispNo || (!isOwing && s.DispenseStatus != status))
				{
					logger.Debug("s.DispenseStatus={0}", s.DispenseStatus);
					s.DateDispensed = dateDispensed;
					s.MaxDispense = maxDisp;
					s.DispenseNum = dispNo;

					s.DispenseStatus = status;
					scriptChanged = true;
				}

				if (s.DrugCode != drugCode)
				{
					s.DrugCode = drugCode;
					scriptChanged = true;
				}

				if (s.ExpiryDate != expiryDate)
				{
					s.ExpiryDate = expiryDate;
					scriptChanged = true;
				}

				// update instructions
				if (!string.IsNullOrEmpty(direction))
				{
					// The stored direction is the cleaned text cut to 200 characters; a null or
					// empty direction leaves the stored one unchanged.
					string dirFormatted = Utils.Left(Utils.RemoveRACFIDAndNoises(direction), 200);
					logger.Debug("dirFormatted {0}", dirFormatted);
					logger.Debug("s.Dir {0}", s.Dir);

					if (s.Dir != dirFormatted)
					{
						s.Dir = dirFormatted;
						scriptChanged = true;
						logger.Debug("needChange {0}", scriptChanged);
					}
				}

				if (scriptChanged)
				{
					// DateModified moves only when a field changed, so repeating an identical feed
					// record causes no write.
					s.DateModified = DateTime.Now;
					s.SmartSave();
				}
			}
			else
			{
				// Cancelled, but not exists in tracking - just ignore it
				if ((status == DispenseSystemStatus.Cancelled && !VPB_History.HasScriptImported(scriptNum.ToZ())) ||
                        VPB_History.HasScriptImported(scriptNum.ToZ(), dateDispensed))
				{
					// do not add if the Script was already dispensed at the date of script dispense
					return false;
				}

				// Create New
				ScriptTracking s = new ScriptTracking()
				{
					PatientID = p.Id,
                    ExternalPatientID = p.SolreniaPatientId,
					ScriptNumber = scriptNum,
					DrugCode = drugCode,
					DispenseStatus = isOwing ? DispenseSystemStatus.ScriptOwing : status,
					Status = ScriptTrackingStatus.New,	// N - not imported
					DateDispensed = dateDispensed,
					Quantity = qty,
					SubstitutedByDrugCode = substitutedByDrugCode,
					CalculatedScriptNumber = calculatedScriptNumber,
					MaxDispense = maxDisp,
					DispenseNum = dispNo,
					OtherStatus = otherStatus,
					DateModified = DateTime.Now,
					ExpiryDate = expiryDate,
					IsReg24 = isReg24
				};
                // update instructions
                if (!string.IsNullOrEmpty(direction))
                {
                    s.Dir = Utils.Left(Utils.RemoveRACFIDAndNoises(direction), 200);
                }

                s.SmartSave();

				return true;
			}

			// Reached only after an existing row was handled, whether or not it changed.
			return false;
		}


		/// <summary>
		/// With a date, the time of day is dropped and Lt excludes that whole day, so only rows
		/// dispensed on earlier days count. Returns the highest script number, or null when nothing
		/// matches.
		/// </summary>
		public static ScriptTracking LastScript(DateTime? dateDispensed = null)
		{
			if (dateDispensed != null)
			{
				return (ScriptTracking)FindFirst(typeof(ScriptTracking),
					new Order[] { Order.Desc("ScriptNumber") },
					Restrictions.Lt("DateDispensed", dateDispensed.Value.Date)
				);
			}
			else {
				return (ScriptTracking)FindFirst(typeof(ScriptTracking),
				new Order[] { Order.Desc("ScriptNumber") }
				);
			}			
		}

		public static ScriptTracking LastDateDispensed()
		{
			return (ScriptTracking)FindFirst(typeof(ScriptTracking),
				new Order[] { Order.Desc("DateDispensed") }
				);
		}

		/// <summary>
		/// Lowest script number among rows still in New, or null when none are pending.
		/// </summary>
		public static ScriptTracking FirstNeedImportScript()
		{
			return (ScriptTracking)FindFirst(typeof(ScriptTracking),
			    new Order[] { Order.Asc("ScriptNumber") },
			    Restrictions.Eq("Status", ScriptTrackingStatus.New));
		}


		/// <summary>
		/// Also false when no row has this script number; the lookup ignores the patient.
		/// </summary>
		public static bool HasScriptMarkedAsCeased(long scriptnum)
		{
			logger.Debug("HasScriptMarkedAsCeased, scriptnum={0}", scriptnum);
			bool ret = false;

			ScriptTracking script = FindByScriptNumber(scriptnum);
			if (script != null)
			{
				ret = (script.Status == ScriptTrackingStatus.Ceased);
			}

			return ret;
		}

		public static List<ScriptTracking> FindByIds(List<int> ids)
		{
			// The session is released on leaving (inside a scope it is the scope's and stays open),
			// so the results are fully loaded by ToList before that.
			ISession session = Utils.GetCurrentSession();
			try
			{
				return session.Query<ScriptTracking>().Where(x => ids.Contains(x.ID)).ToList();
			}
			finally
			{
				ActiveRecordMediator.GetSessionFactoryHolder().ReleaseSession(session);
			}
		}

		/// <summary>
		/// Runs an HQL query with one positional parameter and returns true when at least one row
		/// has this ID.
		/// </summary>
		public static bool IsExistingID(int id)
        {
            bool ret = false;
            string sqlPatAddr = "select p.ID from ScriptTracking p where p.ID = ?";
            var resPat = new Castle.ActiveRecord.Queries.SimpleQuery<object>(typeof(ScriptTracking), sqlPatAddr, id).Execute();
            if (resPat.Length > 0)
            {
                ret = true;
            }

            return ret;
        }
    }

	/// <summary>
	/// Codes for Status and OldStatus. Active and Cancelled use the same letters as in
	/// DispenseSystemStatus.
	/// </summary>
	public class ScriptTrackingStatus
	{
		public static readonly string New = "N";
		public static readonly string Cancelled = "X";
		public static readonly string QuantityChanged = "Q";
		public static readonly string Ceased = "Z";
        public static readonly string Active = "A";
	}

	/// <summary>
	/// Codes for DispenseStatus and for the status argument of AddScriptToTrack.
	/// </summary>
	public class DispenseSystemStatus
	{
		public static readonly string Active = "A";
		public static readonly string Cancelled = "X";
        public static readonly string ScriptOwing = "O";
		public static readonly string ScriptDeferred = "D";
		public static readonly string OnHold = "H";
	}
}
