/*
 * Typed dataset holding one ActivityGrantTable, created in the constructor, added to the base
 * Tables collection and exposed through the property.
 */
using System.ComponentModel;

namespace UserGrants.ServerModel
{
   internal class ActivityGrantDataSet : Weltador.Fnd.Data.Typed.FndTypedDataSetBase
   {
      private ActivityGrantTable table;
      public ActivityGrantDataSet() : base()
      {
         table = new ActivityGrantTable();
         base.Tables.Add(table);
      }

      [Browsable(false)]
      public ActivityGrantTable ActivityGrantTable
      {
         get { return table; }
      }
   }
}
