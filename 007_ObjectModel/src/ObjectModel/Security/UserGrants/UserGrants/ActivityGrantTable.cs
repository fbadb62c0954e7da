/*
 * Typed table over ActivityGrant.Schema; Add appends rows and the indexer casts stored rows back
 * to ActivityGrant.
 */
namespace UserGrants.ServerModel
{
   internal class ActivityGrantTable : Weltador.Fnd.Data.Typed.FndTypedDataTableBase
   {
      public ActivityGrantTable() : base(ActivityGrant.Schema) { }

      public void Add(ActivityGrant row)
      {
         base.Rows.Add(row);
      }

      public ActivityGrant this[int index]
      {
         get { return (ActivityGrant)base.Rows[index]; }
      }
   }
}
