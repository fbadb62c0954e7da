using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.Uplink
{
   /// <summary>
   /// Combines the FTS settings with the minimal uplink members, so one object supplies both.
   /// </summary>
   public interface IUplinkConfiguration : IFtsConfiguration, IUplinkMinimal
   {        // Don't take out the inheritance above!  It's here intentionally
      string SystemID { get; }
      string SystemName { get; }
      string AppServerURL { get; }
      string KeyContainerName { get; }
      string WELTADORCloudDownlinkURL { get; }
      ApplicationVersion ApplicationVersion { get; }
   }
}
