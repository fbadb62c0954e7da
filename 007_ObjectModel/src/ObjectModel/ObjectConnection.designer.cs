namespace Weltador.Cloud.ObjectModel
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ObjectConnectionEnabledAttribute : Attribute
    {
        private string mObjectConnectionEntity;

        public ObjectConnectionEnabledAttribute(Type objectConnectionEntity)
        {
            mObjectConnectionEntity = objectConnectionEntity.Name;
        }

        public string ObjectConnectionEntity
        {
            get
            {
                return mObjectConnectionEntity;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ObjectConnectionProviderAttribute : Attribute
    {
        public string LuNameColumn { get; set; }

        public string KeyRefColumn { get; set; }
    }
}
