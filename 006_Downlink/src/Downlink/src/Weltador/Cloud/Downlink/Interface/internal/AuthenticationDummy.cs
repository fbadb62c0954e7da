using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using System;

namespace Weltador.Cloud.Downlink.Interface
{
    /// <summary>
    /// Authentication is a HTTP POST operation resulting in a HTTP session ID.
    /// Protocol for authentication is a URI is created consisting of :
    ///   1) System ID
    ///   2) User name and password encoded in RSA encrypted Base64 string.
    /// </summary>
	internal class AuthenticationDummy : Resource
	{
		/// <summary>
		/// FieldAttribute names this property STATUS; the other resources here pass no name.
		/// </summary>
		[FieldAttribute("STATUS")]
		public String Status { get; set; }
	}
}
