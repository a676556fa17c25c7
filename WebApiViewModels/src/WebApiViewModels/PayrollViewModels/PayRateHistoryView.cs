/*
 * Models an employee's pay-rate history as a tree. PayRateHistoryView names the employee and holds
 * a list of PayRateHistoryItemView entries, each with a date range, a PayRateChangesView of seven
 * rates and a ChangeMetadataView recording who made the change, when and why. Each class has an
 * InternalId marked [JsonIgnore] and without [DataMember], so it is dropped from both Json.NET and
 * data-contract output.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
	[DataContract]
	public class PayRateHistoryView
	{
		[JsonIgnore]
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual int IdEmployee { get; set; }

		[DataMember()]
		public virtual string EmpCode { get; set; }

		/// <summary>
		/// The list may be null or empty, and nothing here orders the items by EffectiveDate.
		/// </summary>
		[DataMember()]
		public virtual List<PayRateHistoryItemView> PayRateHistory { get; set; }
	}

	[DataContract()]
	public class PayRateHistoryItemView
	{
		[JsonIgnore]
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual DateTime EffectiveDate { get; set; }

		/// <summary>
		/// EndDate is nullable while EffectiveDate is not, so an item can be left open-ended.
		/// </summary>
		[DataMember()]
		public virtual DateTime? EndDate { get; set; }

		[DataMember()]
		public virtual PayRateChangesView PayRateChanges { get; set; }

		[DataMember()]
		public virtual ChangeMetadataView ChangeMetadata { get; set; }
	}

	[DataContract()]
	public class PayRateChangesView
	{
		[JsonIgnore]
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual RateValueView YearlySalary { get; set; }

		[DataMember()]
		public virtual RateValueView AutoPayAmount { get; set; }

		[DataMember()]
		public virtual RateValueView NormalRate { get; set; }

		[DataMember()]
		public virtual RateValueView TimeHalfRate { get; set; }

		[DataMember()]
		public virtual RateValueView DoubleRate { get; set; }

		[DataMember()]
		public virtual RateValueView OtherRate { get; set; }

		[DataMember()]
		public virtual RateValueView AwardRate { get; set; }
	}

	[DataContract]
	public class RateValueView
	{
		[JsonIgnore] 
		public virtual int InternalId { get; set; }

		/// <summary>
		/// Value is a string, so the rate is neither parsed nor range-checked here.
		/// </summary>
		[DataMember()]
		public virtual string Value { get; set; }

		[DataMember()]
		public virtual string ChangeId { get; set; }
	}

	[DataContract]
	public class ChangeMetadataView
	{
		[JsonIgnore] 
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual string ChangedBy { get; set; }

		[DataMember()]
		public virtual DateTime ChangedDate { get; set; }

		[DataMember()]
		public virtual string Reason { get; set; }
	}
}
