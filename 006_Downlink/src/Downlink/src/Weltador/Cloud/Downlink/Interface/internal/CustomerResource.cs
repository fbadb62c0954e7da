/*
 * A cloud resource holding a customer's short name, certificate bytes, an error status and a
 * boolean, each marked as a resource field.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.Downlink.Interface {
    internal class CustomerResource : Resource
    {
		[FieldAttribute]
		public string ShortName { get; set; }

		[FieldAttribute]
		public byte[] Certificate { get; set; }

		/// <summary>
		/// Only this field sets both ignore options on its attribute.
		/// </summary>
		[FieldAttribute(IgnoreInServerCalls=true, IgnoreInAttr=true)]
		public CloudStatusResource CloudError { get; set; }
		
		[FieldAttribute]
		public bool ThrowAuthorizationException { get; set; }

	}

}
