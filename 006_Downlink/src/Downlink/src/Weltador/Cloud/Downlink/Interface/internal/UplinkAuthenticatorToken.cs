using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;

namespace Weltador.Cloud.Downlink.Interface
{
	/// <summary>
	/// Holds the authenticator token of a customer, encrypted by the cloud host.
	/// </summary>
	internal class UplinkAuthenticatorToken : Resource
	{
		[FieldAttribute]
		public String CustomerShortName { get; set; }

		/// <summary>
		/// Encrypted by the host; Connect decrypts it with the ITAS private key using OAEP padding.
		/// </summary>
		[FieldAttribute]
		public byte[] AuthenticationToken { get; set; }

	}
}
