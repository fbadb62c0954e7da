/*
 * Wires one ERP order resource to the framework: each override lets the `Resource` base do the
 * work and then calls `SetCloudTransactionCompleted` with a label. `Put` writes through the
 * package and answers a fresh read of the stored record. That read goes through a second instance
 * built from this one's context and given only the `ObjId`.
 */
using System;
using System.IO;
using System.Text;
using Weltador.Cloud.ObjectModel;

[assembly: AppVersion(Name = "ExampleApp", Major = 1, Minor = 0, Revision = 0)]
[assembly: AppSettings(DeviceRegisterEnabled = true, SupportsMandatoryTwoFactorAuthentication = true)]

namespace ExampleApp
{
    /// <summary>
    /// An order of the ERP's example LU: read from the view EXAMPLE_ORDER (paged GET), written through the
    /// package Example_Order_API (PUT: New__ or Modify__, DELETE: Remove__); its binary GET answers the
    /// description of the order given by the query parameter OrderNo as text. Each call is logged.
    /// </summary>
    [View("EXAMPLE_ORDER")]
    [SecurityObject("EXAMPLE_ORDER", SecurityObjectType.View, true)]
    public class ExampleOrder : Resource
    {
        private const string PACKAGE = "Example_Order_API";

        [Field("ORDER_NO", Key = true)]
        public int? OrderNo { get; set; }

        [Field("DESCRIPTION")]
        public string Description { get; set; }

        [Field("QUANTITY")]
        public int? Quantity { get; set; }

        [Field("OBJID", IgnoreInAttr = true)]
        public string ObjId { get; set; }

        [Field("OBJVERSION", IgnoreInAttr = true)]
        public string ObjVersion { get; set; }

        public override ResourceList Get(int pageSize, int page)
        {
            ResourceList result = base.Get(pageSize, page);
            // The call is reached only if the read returns without throwing, so a failed read is
            // never marked completed.
            SetCloudTransactionCompleted("ExampleOrder GET");
            return result;
        }

        public override ResourceList Put()
        {
            string info;
            string objId = ObjId;
            string objVersion = ObjVersion;
            string attr = null;
            // An empty `ObjId` is taken as a record not yet in the ERP. `DoNew` fills `objId`,
            // which the read below then uses. Otherwise `DoModify` keeps the given `objId` and
            // updates `objVersion`.
            if (String.IsNullOrEmpty(objId))
            {
                DoNew(PACKAGE, out info, out objId, out objVersion, ref attr);
            }
            else
            {
                DoModify(PACKAGE, out info, objId, ref objVersion, ref attr);
            }
            SetCloudTransactionCompleted("ExampleOrder PUT");
            return Read(objId);
        }

        public override ResourceList Delete()
        {
            DoRemove(PACKAGE, ObjId, ObjVersion);
            SetCloudTransactionCompleted("ExampleOrder DELETE");
            return new ResourceList(this);
        }

        public override Stream BinaryGet()
        {
            ResourceList found = base.Get(1, 0);
            SetCloudTransactionCompleted("ExampleOrder BINARY GET");
            // With no row found, the stream is empty. A found order with a null `Description` also
            // yields an empty stream, through the `??` below.
            string text = found != null && found.Count > 0 ? ((ExampleOrder)found[0]).Description : String.Empty;
            return new MemoryStream(Encoding.UTF8.GetBytes(text ?? String.Empty));
        }

        /// <summary>The order as the ERP holds it now.</summary>
        private ResourceList Read(string objId)
        {
            ExampleOrder order = new ExampleOrder(this) { ObjId = objId };
            return order.ReadBase();
        }

        /// <summary>
        /// `base.Get` can only be called on the current instance, so `Read` reaches the base read
        /// of the second order through this method.
        /// </summary>
        private ResourceList ReadBase()
        {
            return base.Get(1, 0);
        }

        public ExampleOrder()
        {
        }

        /// <summary>
        /// Builds an order sharing the context of an existing resource. `Read` uses it to query
        /// with the same context instead of a fresh one.
        /// </summary>
        private ExampleOrder(Resource contextFromResource) : base(contextFromResource)
        {
        }
    }
}
