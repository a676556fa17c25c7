/*
 * Holds the hours one employee has accumulated against one RDO entry. It is keyed by
 * IdEmployeeRDO, links IdEmployee, EmpCode and IdRDO, and carries an optional accumulation date.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;
namespace WebApiViewModels.PayrollViewModels
{
	[DataContract]
	public class EmployeeRdoBalanceView
	{
		/// <summary>
		/// Under [DataContract] only [DataMember] properties are written, so this id is left out of
		/// both Json.NET and data-contract output.
		/// </summary>
		[JsonIgnore] 
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual int IdEmployeeRDO { get; set; }

		[DataMember()]
		public virtual int IdEmployee { get; set; }

		[DataMember()]
		public virtual string EmpCode { get; set; }

		[DataMember()]
		public virtual int IdRDO { get; set; }

		[DataMember()]
		public virtual decimal AccumulatedHours { get; set; }

		[DataMember()]
		public virtual DateTime? DateAccumulated { get; set; }
	}
}
