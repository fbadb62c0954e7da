
/*
 * Plain data holder for one service instance: its IDs and owning service order, key container
 * name, version, installation type, raw certificate bytes, server URL and credentials.
 */
namespace TouchAppsServerInstaller
{
   public class ServiceInstance
   {
      public int ServiceOrderID { get; set; }
      public int ServiceInstanceID { get; set; }
      public string SystemID { get; set; }
      public string InstallationID { get; set; }
      public string KeyContainerName { get; set; }
      public string ApplicationsVersion { get; set; }
      public int InstallationType { get; set; }
      public byte[] Certificate { get; set; }
      public string ApplicationServerURL { get; set; }
      public string WeltadorUser { get; set; }
      public string WeltadorPassword { get; set; }
   }
}
