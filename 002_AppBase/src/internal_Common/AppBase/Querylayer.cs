/*
 * Declares single-property interfaces, each exposing one string, such as a default where clause or
 * query statement.
 */
using Weltador.Cloud.ObjectModel;

namespace Weltador.Cloud.AppBase
{
   public interface IDefaultWhere
   {
      string DefaultWhere { get; }
   }

   public interface IQueryStatement
   {
      string QueryStatement { get; }
   }

   public interface ITransactionGrouping
   {
      string TransactionGrouping { get; }
   }
   public interface IOwnershipQuery
   {
      string OwnershipQuery { get; }
   }
}
