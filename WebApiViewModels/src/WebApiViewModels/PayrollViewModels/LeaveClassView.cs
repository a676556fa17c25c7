using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace WebApiViewModels.PayrollViewModels
{
	/// <summary>
	/// Members without DataMember are skipped by the data contract serializer; every exposed field
	/// here is opted in explicitly.
	/// </summary>
	[DataContract]
	public class LeaveClassView
	{
        /// <summary>
        /// Excluded from both the data contract and Newtonsoft output, so the company id never
        /// leaves the server inside each leave class; the response carries it once as companyId.
        /// </summary>
        [IgnoreDataMember]
        [JsonIgnore]
        public virtual int CoId { get; set; }
        [DataMember]
        public virtual int LeaveTypesId { get; set; }
        [DataMember]
        public virtual string LeaveType { get; set; }
        [DataMember]
        public virtual int ClassCode { get; set; }
        [DataMember]
        public virtual string Description { get; set; }
        [DataMember]
        public virtual string LeaveCode { get; set; }
        [DataMember]
        public virtual decimal? ProrataEntitle { get; set; }
        [DataMember]
        public virtual string ProrataEach { get; set; }
        [DataMember]
        public virtual decimal? ProrataPeriod { get; set; }
        [DataMember]
        public virtual string ProrataPeriodEach { get; set; }
        [DataMember]
        public virtual decimal? EntitleMax { get; set; }
        [DataMember]
        public virtual string EntitleEach { get; set; }
        [DataMember]
        public virtual decimal? EntitlePeriod { get; set; }
        [DataMember]
        public virtual string EntitlePeriodEach { get; set; }
        [DataMember]
        public virtual string IsHourly { get; set; }
        [DataMember]
        public virtual decimal? AccrualRate { get; set; }
        [DataMember]
        public virtual string AlPublicHoliday { get; set; }
        [DataMember]
        public virtual string SlClassification { get; set; }
    }

    /// <summary>
    /// Explicit names and Order pin the wire shape for both the data contract serializer and
    /// Newtonsoft, so renaming a property does not change the JSON a client sees.
    /// </summary>
    [DataContract]
	public class LeaveClassResponseView
	{
		/// <summary>
		/// The Company ID for the leave types
		/// </summary>
		[DataMember(Name = "companyId", Order = 0)]
		[JsonProperty("companyId", Order = 0)]
		public virtual int CompanyId{ get; set; }
		/// <summary>
		/// The list of returned leave types from TelbeLio
		/// </summary>
		[DataMember(Name = "leaveTypes", Order = 1)]
		[JsonProperty("leaveTypes", Order = 1)]
		public virtual System.Collections.Generic.IList<LeaveClassView> LeaveTypes{ get; set; }
		/// <summary>
		/// Current page number
		/// </summary>
		[DataMember(Name = "page", Order = 2)]
		[JsonProperty("page", Order = 2)]
		public virtual int Page{ get; set; }
		/// <summary>
		/// Page size
		/// </summary>
		[DataMember(Name = "pageSize", Order = 3)]
		[JsonProperty("pageSize", Order = 3)]
		public virtual int PageSize{ get; set; }
		/// <summary>
		/// Total count of records in TelbeLio
		/// </summary>
		[DataMember(Name = "totalCount", Order = 4)]
		[JsonProperty("totalCount", Order = 4)]
		public virtual int TotalCount{ get; set; }
		/// <summary>
		/// Total number of pages
		/// </summary>
		[DataMember(Name = "totalPages", Order = 5)]
		[JsonProperty("totalPages", Order = 5)]
		public virtual int TotalPages{ get; set; }
		/// <summary>
		/// Count of records on the current page
		/// </summary>
		[DataMember(Name = "countThisPage", Order = 6)]
		[JsonProperty("countThisPage", Order = 6)]
		public virtual int CountThisPage{ get; set; }
		/// <summary>
		/// Flag that indicates whether there is a previous page
		/// </summary>
		[DataMember(Name = "hasPreviousPage", Order = 7)]
		[JsonProperty("hasPreviousPage", Order = 7)]
		public virtual System.Boolean HasPreviousPage{ get; set; }
		/// <summary>
		/// Flag that indicates whether there is a next page
		/// </summary>
		[DataMember(Name = "hasNextPage", Order = 8)]
		[JsonProperty("hasNextPage", Order = 8)]
		public virtual System.Boolean HasNextPage{ get; set; }
	}
}
