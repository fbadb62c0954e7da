/*
 * Declares two plain data holders: one carries a last-updated time, and the other carries a
 * session identifier with its user name and system ID.
 */
using System;
using System.Data.Common;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Base.User;
using Weltador.Cloud.AdminDb;
using System.Data.EntityClient;
using Weltador.Cloud.Production;
using Weltador.Cloud.Interfaces;
using Weltador.Cloud.Utils;
using Weltador.Cloud.Base.Data;

namespace Weltador.Cloud.Production
{
	public class AppUpdateStatus
	{
		public DateTime LastUpdated { get; set; }
	}

	/// <summary>
	/// The properties only store values and run no checks, so each string stays null until it is
	/// set.
	/// </summary>
	public class ClientSession
	{
		public string SessionIdentifier { get; set; }
		public string UserName { get; set; }
		public string SystemID { get; set; }
	}
    
}
