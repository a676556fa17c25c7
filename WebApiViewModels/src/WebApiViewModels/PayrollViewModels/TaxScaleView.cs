/*
 * Holds one tax scale: its id, code, description, tax year and payroll country, all as strings,
 * plus an internal id that is dropped from Json.NET and data-contract output.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;
namespace WebApiViewModels.PayrollViewModels
{
	[DataContract]
	public class TaxScaleView
	{
		[JsonIgnore] 
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual string TaxScaleId { get; set; }

		[DataMember()]
		public virtual string  TaxScaleCode { get; set; }

		[DataMember()]
		public virtual string  TaxScaleDescription { get; set; }

		[DataMember()]
		public virtual string  TaxYear { get; set; }

		[DataMember()]
		public virtual string  PayrollCountry { get; set; }
	}
}
