/*
 * Lists the possible outcomes of a certificate and private-key check, with Success as zero.
 */
namespace TouchAppsServerInstaller
{
   public enum CertificateStatus
   {
      Success = 0,
      SubjectNotFound = 1,
      NoPrivateKey = 2,
      UnexpectedPrivateKeyType = 3,
      NoPrivateKeyInfo = 4,
      ContainerNameMismatch = 5
   }
}
