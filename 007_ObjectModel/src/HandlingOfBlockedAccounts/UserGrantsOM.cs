namespace UserGrants.ServerModel
{
	/// <summary>
	/// Defines methods to be implemented by ServerRequests Class FndServerRequests custom code
	/// </summary>
	internal interface IUserGrants
	{
		/// <summary>
		/// Fills the passed table in place; nothing is returned.
		/// </summary>
		void GetActivityGrants( ActivityGrantTable activityGrants );
	}
}
