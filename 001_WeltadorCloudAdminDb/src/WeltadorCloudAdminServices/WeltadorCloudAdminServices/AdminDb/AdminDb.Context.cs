/*
 * Sets up the Entity Framework object context for the cloudadminEntities container. All three
 * constructors turn on lazy loading, so navigation properties on attached entities load their
 * related rows when first read.
 */
namespace Weltador.Cloud.AdminDb
{
    #region Contexts
    
    using System.Data.Objects;
    using System.Data.EntityClient;
    
    public partial class cloudadminEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// "name=cloudadminEntities" looks up the connection string of that name in the application
        /// configuration; the other two constructors take the connection string or an open
        /// EntityConnection directly.
        /// </summary>
        public cloudadminEntities()
            : base("name=cloudadminEntities", "cloudadminEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        public cloudadminEntities(string connectionString)
            : base(connectionString, "cloudadminEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        public cloudadminEntities(EntityConnection connection)
            : base(connection, "cloudadminEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion
    }

    #endregion
}
