using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;

namespace Weltador.Cloud.Downlink.Interface
{
    /// <summary>
    /// Resource requested to establish the authenticator token with the cloud host.
    /// </summary>
	internal class AuthenticatorTokenDummy : Resource
	{
		/// <summary>
		/// Sent empty; the request exists for its authorization header.
		/// </summary>
		[FieldAttribute]
		public String Dummy { get; set; }

	}
}
