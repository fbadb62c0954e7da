using System;
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// The authentication blocking configuration of a system (service instance).
    /// </summary>
    public partial class ServiceInstance : IBlockAuthentication
    {
        /// <summary>
        /// Block duration, in seconds, offered when blocking is switched on for a system.
        /// </summary>
        public static readonly int authentication_block_seconds_default = 900;

        /// <summary>
        /// Number of failed authentications within the block duration that blocks a user, offered when blocking is switched on.
        /// </summary>
        public static readonly int authentication_block_threshold_default = 5;

        /// <summary>
        /// The system id (cloud_installation_id).
        /// </summary>
        public string SystemID
        {
            get { return cloud_installation_id; }
        }

        /// <summary>
        /// The block duration; a value that is not positive (kept while blocking is switched off) blocks nothing.
        /// </summary>
        public TimeSpan? Duration
        {
            get { return authentication_block_seconds.HasValue ? TimeSpan.FromSeconds(authentication_block_seconds.Value) : (TimeSpan?)null; }
        }

        /// <summary>
        /// The number of failed authentications that blocks a user.
        /// </summary>
        public int? Threshold
        {
            get { return authentication_block_threshold; }
        }
    }
}
