/*
 * Maps two entity classes onto the same SUBSCRIPTION table: Subscription, and SubscriptionB, which
 * adds PlanId and two narrower validation checks. Both take new keys from KeyKeeper under the same
 * key name on first save. Both look up the first row in state "A". Both mark a cancellation by
 * setting state "Z" on the object only, so a save must follow. The card fields have no mapping
 * attribute and only live on the object.
 */
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;

namespace NorviDor.DatabaseModels
{
	[ActiveRecord("SUBSCRIPTION")]
	public class Subscription : ActiveRecordBase
	{
		/// <summary>
		/// Strings start as "" so the validation properties can read Length without null checks; a
		/// new subscription starts in state "A".
		/// </summary>
		public Subscription()
		{
			ID = 0;
			CustomerName = "";
			Email = "";
			State = "A";
			CardNumber = "";
			ExpiryMonth = "";
			ExpiryYear = "";
			NameOnCard = "";
			CVC = "";
		}

		[PrimaryKey(PrimaryKeyType.Assigned, "SUB_ID")]
		public int ID { get; set; }

		[Property("CUSTOMER_NAME", Length = 250)]
		public string CustomerName { get; set; }

		[Property("EMAIL", Length = 250)]
		public string Email { get; set; }
		
		[Property("DATE_SUBSCRIBED")]
		public DateTime DateSubscribed { get; set; }
		
		[Property("DATE_CANCELLED")]
		public DateTime? DateCancelled { get; set; }
		
		[Property("DATE_UPDATED")]
		public DateTime? DateUpdated { get; set; }
		
		[BelongsTo("USER_SUBSCRIBE")]
		public User SubscribedBy { get; set; }
		
		[BelongsTo("USER_CANCEL")]
		public User CancelledBy { get; set; }

		[BelongsTo("UPDATED_BY")]
		public User UpdatedBy { get; set; }
		
		[Property("SUBSCRIBE_STATE", Length = 1)]
		public string State { get; set; }
		
		[Property("CUSTOMER_ID", Length = 100)]
		public string CustomerID { get; set; }
		/// <summary>
		/// These card fields carry no Property attribute, so they are not read from or written to
		/// the table.
		/// </summary>
		public string CardNumber { get; set; }
		public string ExpiryMonth { get; set; }
		public string ExpiryYear { get; set; }
		public string NameOnCard { get; set; }
		public string CVC { get; set; }


		/// <summary>
		/// ID 0 means not yet stored: a key is taken from KeyKeeper and the row inserted; any other
		/// ID updates the existing row.
		/// </summary>
		public int SmartSave()
		{
			if (ID == 0)
			{
				ID = KeyKeeper.GetNextID(Consts.KEY_SUBSCRIPTION);
				this.CreateAndFlush();
			}
			else
				this.UpdateAndFlush();
			return ID;
		}

		/// <summary>
		/// True when all six checked fields are non-empty; CardNumber is not among them. A field
		/// set to null throws instead of returning false.
		/// </summary>
		public bool IsValidWithCreditCard
		{
			get
			{
				if (
					CustomerName.Length > 0 &&
					Email.Length > 0 &&
					ExpiryMonth.Length > 0 &&
					ExpiryYear.Length > 0 &&
					NameOnCard.Length > 0 &&
					CVC.Length > 0
				)
					return true;
				else
					return false;
			}
		}

		public static Subscription FindFirst()
		{
			// No ordering is applied, so when several rows are in state "A", any one of them may
			// be returned; null when none are.
			return (Subscription)FindFirst(typeof(Subscription),
				Restrictions.Eq("State", "A")
			);
		}

		internal void CancelSubscription()
		{
			// Changes only the in-memory state; DateCancelled and CancelledBy are left untouched,
			// and nothing is stored until a save.
			State = "Z";
		}
	}


	[ActiveRecord("SUBSCRIPTION")]
	public class SubscriptionB : ActiveRecordBase
	{
		public SubscriptionB()
		{
			ID = 0;
			CustomerName = "";
			Email = "";
			State = "A";
			CardNumber = "";
			ExpiryMonth = "";
			ExpiryYear = "";
			NameOnCard = "";
			CVC = "";
		}

		[PrimaryKey(PrimaryKeyType.Assigned, "SUB_ID")]
		public int ID { get; set; }

		[Property("CUSTOMER_NAME", Length = 250)]
		public string CustomerName { get; set; }
		
		[Property("PLAN_ID", Length = 100)]
		public string PlanId { get; set; }
		
		[Property("EMAIL", Length = 250)]
		public string Email { get; set; }
		
		[Property("DATE_SUBSCRIBED")]
		public DateTime DateSubscribed { get; set; }
		
		[Property("DATE_CANCELLED")]
		public DateTime? DateCancelled { get; set; }
		
		[Property("DATE_UPDATED")]
		public DateTime? DateUpdated { get; set; }
		
		[BelongsTo("USER_SUBSCRIBE")]
		public User SubscribedBy { get; set; }
		
		[BelongsTo("USER_CANCEL")]
		public User CancelledBy { get; set; }

		[BelongsTo("UPDATED_BY")]
		public User UpdatedBy { get; set; }

		[Property("SUBSCRIBE_STATE", Length = 1)]
		public string State { get; set; }

		[Property("CUSTOMER_ID", Length = 100)]
		public string CustomerID { get; set; }

		public string CardNumber { get; set; }
		public string ExpiryMonth { get; set; }
		public string ExpiryYear { get; set; }
		public string NameOnCard { get; set; }
		public string CVC { get; set; }


		public int SmartSave()
		{
			if (ID == 0)
			{
				ID = KeyKeeper.GetNextID(Consts.KEY_SUBSCRIPTION);
				this.CreateAndFlush();
			}
			else
				this.UpdateAndFlush();
			return ID;
		}

		public bool IsValidWithCreditCard
		{
			get
			{
				if (
					CustomerName.Length > 0 &&
					Email.Length > 0 &&
					ExpiryMonth.Length > 0 &&
					ExpiryYear.Length > 0 &&
					NameOnCard.Length > 0 &&
					CVC.Length > 0
				)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Checks only the card fields needed to replace a card, leaving out customer name and
		/// email.
		/// </summary>
		public bool IsValidForUpdateCreditCard
		{
			get
			{
				if (
					ExpiryMonth.Length > 0 &&
					ExpiryYear.Length > 0 &&
					NameOnCard.Length > 0 &&
					CVC.Length > 0
				)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Checks only the customer details, leaving out the card fields.
		/// </summary>
		public bool IsValidForUpdateCustomer
		{
			get
			{
				if (
					CustomerName.Length > 0 &&
					Email.Length > 0
				)
					return true;
				else
					return false;
			}
		}

		public static SubscriptionB FindFirst()
		{
			return (SubscriptionB)FindFirst(typeof(SubscriptionB),
				Restrictions.Eq("State", "A")
			);
		}

		internal void CancelSubscription()
		{
			State = "Z";
		}
	}


}
