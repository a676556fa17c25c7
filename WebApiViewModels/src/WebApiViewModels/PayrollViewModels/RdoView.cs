/*
 * Holds one RDO entry as its id, code and description, plus an internal id that is dropped from
 * Json.NET and data-contract output.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using Newtonsoft.Json;
namespace WebApiViewModels.PayrollViewModels
{
	[DataContract]
	public class RdoView
	{
		[JsonIgnore] 
		public virtual int InternalId { get; set; }

		[DataMember()]
		public virtual int IdRDO { get; set; }

		[DataMember()]
		public virtual string RDOCode { get; set; }

		[DataMember()]
		public virtual string RDODescription { get; set; }

	}
}
