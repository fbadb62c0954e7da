namespace Weltador.Cloud.AdminDb {
    using System.Data.Objects;
    using System.Data.EntityClient;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// There are no comments for CloudadminEntities in the schema.
    /// </summary>
    public partial class CloudadminEntities : ObjectContext {
    }
}
