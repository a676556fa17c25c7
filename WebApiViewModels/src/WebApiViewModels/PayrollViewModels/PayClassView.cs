/*
 * Describes a pay class: its code, description and cost account, salary and autopay amounts,
 * several rates with award figures, and the TimeHalf and Double factors.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	/// <summary>
	/// Every property carries [DataMember] with no Name, so serialized names match the property
	/// names exactly, including the lower-case code and description.
	/// </summary>
	[DataContract]
	public class PayClassView
	{
		[DataMember()]
		public virtual int idPayClass { get; set; }

		[DataMember()]
		public virtual string  code { get; set; }

		[DataMember()]
		public virtual string  description { get; set; }

		[DataMember()]
		public virtual int CostAccount { get; set; }

		[DataMember()]
		public virtual decimal YearlySalary { get; set; }

		[DataMember()]
		public virtual decimal AutopayAmount { get; set; }

		[DataMember()]
		public virtual decimal NormalRate { get; set; }

		[DataMember()]
		public virtual decimal TimeHalfRate { get; set; }

		[DataMember()]
		public virtual decimal DoubleRate { get; set; }

		[DataMember()]
		public virtual decimal OtherRate { get; set; }

		[DataMember()]
		public virtual decimal AwardRate { get; set; }

		[DataMember()]
		public virtual decimal AwardHoursPaid { get; set; }

		/// <summary>
		/// The factors are ints, so a fractional multiplier such as 1.5 cannot be held.
		/// </summary>
		[DataMember()]
		public virtual int TimeHalfFactor { get; set; }

		[DataMember()]
		public virtual int DoubleFactor { get; set; }

	}
}
