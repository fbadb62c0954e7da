using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;

namespace Weltador.Cloud.Downlink.Interface
{
	/// <summary>
	/// Indicates that Data Contract serialization can be used for this type.
	/// Data Contract serialization is an opt-in serialization mechanism... as opposed to
	/// legacy XmlSerializer, which is always opt-out. This means that we need to add some
	/// attributes to our class in order to tell the system that it can be serialized using Data Contract
	/// serialization.
	/// </summary>
	[DataContract]
	[System.ServiceModel.DataContractFormat]
	public class Call
	{
        #region instance variables...
		internal Dictionary<string, Object> mParameters;
		#endregion
        #region constructors...
		/// <summary>
		/// A new Call starts with an empty dictionary. The Parameters setter can later replace it
		/// with any dictionary, including null.
		/// </summary>
		public Call()
		{
			mParameters = new Dictionary<string, object>();
		}
		#endregion
		#region public properties...
		/// <summary>
		/// Parameters 
		/// </summary>
		[DataMember]
		public Dictionary<string, Object> Parameters
		{
			get { return mParameters; }
			set { mParameters = value; }
		}

		/// <summary>
		/// Serializes this Call with the DataContract JSON serializer, so only [DataMember] members
		/// go out, which here means Parameters. CallRequest.ExecuteRequest() sends these bytes as
		/// the body for every method except GET.
		/// </summary>
		internal byte[] ToByteArray()
		{
			System.Runtime.Serialization.Json.DataContractJsonSerializer serializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Call));
			using (MemoryStream ms = new MemoryStream())
			{
				serializer.WriteObject(ms, this);
				return ms.ToArray();
			}
		}

		#endregion
	}
}
