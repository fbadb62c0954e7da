using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace Weltador.Cloud.ObjectModel
{
    /// <summary>
    /// Lets the <see cref="JavaScriptSerializer"/> write a <see cref="Resource"/> as its serialized fields.
    /// </summary>
    public class ResourceConverter : JavaScriptConverter
    {
        /// <summary>
        /// The resource types this converter writes.
        /// </summary>
        public override IEnumerable<Type> SupportedTypes
        {
            get { return new Type[] { typeof(Resource) }; }
        }

        /// <summary>
        /// Gives the serialized fields of the resource.
        /// </summary>
        public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
        {
            Resource resource = obj as Resource;
            if (resource == null)
            {
                return new Dictionary<string, object>();
            }
            return resource.Serialize();
        }

        /// <summary>
        /// Resources are only written by this converter.
        /// </summary>
        public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
