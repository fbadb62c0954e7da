using System;
using System.Data.Objects;
using System.Data.Objects.DataClasses;

namespace Weltador.Cloud.AdminDb
{
  /// <summary>
  /// Each value is a single bit, so values can be combined with bitwise OR; None (0) sets no bit.
  /// </summary>
  enum AccessType
  {
    None = 0,
    DEVELOPER_ACCESS = 2,
    TRANSACTION_LOG_ACCESS = 4,
    SYSTEM_LOG_ACCESS = 256,
  }

  /// <summary>
  /// [DEV]    Set approved status 'Pending-Approval'
  /// [FARM]   Received the Approval -> Approve for Certificate / Set approved status 'Approved'
  /// [FARM]   Reject the Approval -> Set approved status 'Rejected'
  /// </summary>
  public enum DeviceApprovalStatus
  {
    /// <summary>
    /// Unknown is 0, the default of an unset field; members are numbered by position, so reordering
    /// changes stored values.
    /// </summary>
    Unknown,          ///< The certificate has not been approved for any usage 
    PendingApproval,  ///< The certificate has been approved for app based usage and it is waiting for farm approval
    Approved,         ///< The certificate has been approved for the registred usage
    Rejected,         ///< The approval for the used certificate has been rejected
  }

  /// <summary>
  /// [DEV]   Enum for the active approval usage
  /// </summary>
  public enum DeviceApprovalUsage
  {
    NotUsed,  ///< The certificate has not been approved for any usage 
    AppBased, ///< The certificate has been approved for app based usage
  }
}
