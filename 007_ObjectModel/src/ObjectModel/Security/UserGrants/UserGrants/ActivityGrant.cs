/*
 * Typed view row with two columns, ActivityName as text and Granted as a boolean, both marked
 * MandatoryPassed. The column schema is built on the first read of Schema while it is still null
 * and is then shared by all rows, by ActivityGrantTable and by the nested aggregate and array
 * attribute types, whose getters cast stored values back to ActivityGrant and ActivityGrantTable.
 */
namespace UserGrants.ServerModel
{
   internal class ActivityGrant : Weltador.Fnd.Data.Typed.FndView
   {
      private static Weltador.Fnd.Data.FndDataColumnCollection schema;
      /// <summary>
      /// Count of columns inherited from the base FndView schema; the own columns are read at this
      /// offset.
      /// </summary>
      private static int attributeOffset;

      /// <summary>
      /// Reading Schema here builds it on the first construction.
      /// </summary>
      public ActivityGrant() : base(Schema) { }

      public static Weltador.Fnd.Data.FndDataColumnCollection Schema
      {
         get
         {
            if (schema == null)
               FillSchema();

            return schema;
         }
      }

      private static void FillSchema()
      {
         Weltador.Fnd.Data.FndDataColumnCollection ret;
         ret = new Weltador.Fnd.Data.FndDataColumnCollection("ClientServices", "ActivityGrant", "null", Weltador.Fnd.Data.Typed.FndView.Schema);
         schema = ret;

         ret.ObjectType = typeof(ActivityGrant);
         ret.TableType = typeof(ActivityGrantTable);
         ret.AggregateAttributeType = typeof(AggregateAttribute);
         ret.ArrayAttributeType = typeof(ArrayAttribute);
         ret.FormatString = "";
         ret.TermID = "";
         ret.TermUsageID = "";
         // Captured before the two Add calls, so it equals the inherited column count; the
         // accessors below rely on ActivityName being added first and Granted second.
         attributeOffset = ret.Count;

         ret.Add("ActivityName", Weltador.Fnd.Data.FndAttributeType.Text, "", "", 1).Flags = Weltador.Fnd.Data.FndColumnProperties.MandatoryPassed;
         ret.Add("Granted", Weltador.Fnd.Data.FndAttributeType.Bool, "", "", 2).Flags = Weltador.Fnd.Data.FndColumnProperties.MandatoryPassed;
      }

      public Weltador.Fnd.Data.FndTextAttribute ActivityName
      {
         get { return (Weltador.Fnd.Data.FndTextAttribute)this[attributeOffset + 0]; }
      }

      public Weltador.Fnd.Data.FndBoolAttribute Granted
      {
         get { return (Weltador.Fnd.Data.FndBoolAttribute)this[attributeOffset + 1]; }
      }

      internal class AggregateAttribute : Weltador.Fnd.Data.FndAggregateAttribute
      {
         public AggregateAttribute(Weltador.Fnd.Data.FndDataColumn column) : base(column) { }

         public ActivityGrant Aggregate
         {
            get { return (ActivityGrant)GetValue(); }
            set { SetValue(value); }
         }
      }

      internal class ArrayAttribute : Weltador.Fnd.Data.FndArrayAttribute
      {
         public ArrayAttribute(Weltador.Fnd.Data.FndDataColumn column) : base(column) { }

         public ActivityGrantTable Table
         {
            get { return (ActivityGrantTable)GetValue(); }
         }
      }
   }
}
