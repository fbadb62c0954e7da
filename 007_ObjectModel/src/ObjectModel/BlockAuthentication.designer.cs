namespace Weltador.Cloud.ObjectModel
{
    using System;
    using System.CodeDom.Compiler;

    public static class BlockAuthenticationExtensions
    {
        /// <summary>
        /// Returns true if the block authentication configuration parameter values are configured in such a way
        /// as to enable reflecting authentication exceptions as HTTP 403 responses.
        /// <remarks>This method could otherwise be thought of as "requiresAuthenticatedBlock"</remarks>
        /// </summary>
        public static bool BlockEnabled(this IBlockAuthentication block)
        {
            if (block != null
                && block.Duration != null
                && block.Duration > TimeSpan.Zero
                && block.Threshold != null
                && block.Threshold > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Block authentication duration value expressed as integer seconds
        /// </summary>
        public static int? DurationSeconds(this IBlockAuthentication block)
        {
            if (block == null || block.Duration == null || block.Duration.Value <= TimeSpan.Zero)
            {
                return null;
            }

            return (int)block.Duration.Value.TotalSeconds;
        }
    }
}
