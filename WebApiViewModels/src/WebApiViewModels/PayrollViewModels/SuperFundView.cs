/*
 * Describes a super fund for data-contract output: address and contact details, the Abn, Spin and
 * Esa values, a self-managed flag with bank details, and lists of super schemes and adds/deds. The
 * list items, SuperSchemeDto and AddsDedsDto, use System.Text.Json names that differ from their
 * data-contract names. Two string properties, SuperSchemeJson and AddsDedsJson, sit beside the
 * lists but are kept out of the contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.Json.Serialization;

namespace WebApiViewModels.PayrollViewModels
{
	[DataContract]
	public class SuperFundView
	{
		[DataMember()]
		public virtual int idSuperFund { get; set; }

		[DataMember()]
		public virtual string  FundCode { get; set; }

		[DataMember()]
		public virtual string  FundName { get; set; }

		[DataMember()]
		public virtual string  Address1 { get; set; }

		[DataMember()]
		public virtual string  Address2 { get; set; }

		[DataMember()]
		public virtual string  Suburb { get; set; }

		[DataMember()]
		public virtual string  State { get; set; }

		[DataMember()]
		public virtual string  PostCode { get; set; }

		[DataMember()]
		public virtual string  PhoneAdvice { get; set; }

		[DataMember()]
		public virtual string  PhoneAdmin { get; set; }

		[DataMember()]
		public virtual string  Fax { get; set; }

		[DataMember()]
		public virtual string  EmailAddress { get; set; }

		[DataMember()]
		public virtual string  Abn { get; set; }

		[DataMember()]
		public virtual string  Spin { get; set; }

		[DataMember()]
		public virtual string  Esa { get; set; }

		[DataMember()]
		public virtual bool SelfManaged { get; set; }

		[DataMember()]
		public virtual string FundBSB { get; set; }

		[DataMember()]
		public virtual string FundAccountNumber { get; set; }

		[DataMember()]
		public virtual string FundAccountName { get; set; }


		/// <summary>
		/// [IgnoreDataMember] keeps these strings out of data-contract output, so only the typed
		/// lists below travel in the contract.
		/// </summary>
		[IgnoreDataMember]
		public virtual string  SuperSchemeJson { get; set; }

		[IgnoreDataMember]
		public virtual string  AddsDedsJson { get; set; }

		/// <summary>
		/// The lists are written as they are and may be null.
		/// </summary>
		[DataMember()]
		public virtual List<SuperSchemeDto> SuperScheme { get; set; }

        [DataMember()]
        public virtual List<AddsDedsDto> AddsDeds { get; set; }
    }

    [DataContract]
    public class SuperSchemeDto
    {
        /// <summary>
        /// With System.Text.Json this property is read and written as "Id", so {"Id":7,"Code":"A1"}
        /// sets SuperSchemeId to 7 and SuperSchemeCode to "A1". The data contract still uses the
        /// property names.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("Id")]
        [DataMember()]
        public int SuperSchemeId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("Code")]
        [DataMember()]
        public string SuperSchemeCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("Description")]
        [DataMember()]
        public string SuperSchemeDescription { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("SchemeType")]
        [DataMember()]
        public string SuperSchemeType { get; set; }
    }

    [DataContract]
    public class AddsDedsDto
    {
        /// <summary>
        /// Follows the same naming split as SuperSchemeDto, but without a scheme type.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("Id")]
        [DataMember()]
        public int AddDedsId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("Code")]
        [DataMember()]
        public string AddDedsCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("Description")]
        [DataMember()]
        public string AddDedsDescription { get; set; }
    }
}
