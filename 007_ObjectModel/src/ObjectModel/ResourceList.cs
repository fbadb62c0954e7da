using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Weltador.Cloud.ObjectModel
{
    /// <summary>
    /// The resources a call returns; serialized as the JSON array that is sent to the client.
    /// </summary>
    public class ResourceList : List<Resource>
    {
        /// <summary>
        /// An empty list.
        /// </summary>
        public ResourceList()
        {
        }

        /// <summary>
        /// A list holding one resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        public ResourceList(Resource resource)
        {
            Add(resource);
        }

        /// <summary>
        /// Serializes the resources into a JSON array; each resource is written with its fields
        /// (and its child resources the same way).
        /// </summary>
        /// <returns>The JSON text.</returns>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, new ResourceJsonConverter());
        }

        /// <summary>
        /// Writes a resource as the dictionary of its serialized fields.
        /// </summary>
        private class ResourceJsonConverter : JsonConverter
        {
            public override bool CanRead
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(Resource).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                serializer.Serialize(writer, ((Resource)value).Serialize());
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
