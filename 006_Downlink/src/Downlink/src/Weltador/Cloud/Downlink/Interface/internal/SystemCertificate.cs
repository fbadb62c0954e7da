using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.Downlink.Interface {
    /// <summary>
    /// A customer has a certificate hooked on the CloudHost.
    /// Communication with CloudHost for system functions are then secure.
    /// </summary>
    internal class SystemCertificate : Resource
    {

		[FieldAttribute]
		public string SystemID { get; set; }

		/// <summary>
		/// Returned as raw bytes and loaded into X509Certificate2. A null value makes Connect fail.
		/// </summary>
		[FieldAttribute]
		public byte[] Certificate { get; set; }

	}
}
