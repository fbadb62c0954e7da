/*
 * Gives entity-model data sources a shared cloudadmin context and generic insert, update and
 * delete. The static Context property keeps one context per thread and replaces it at the start of
 * each ASP.NET request and each WCF request, so code serving one request shares its tracked
 * objects. Insert and Update detach the entity after saving so the long-lived context does not
 * keep it, and failures detach and rethrow. Timestamps come from Now and NowUtc, cut to 10 ms
 * steps.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Data.Metadata.Edm;
using System.Data;
using System.ServiceModel;
using System.Threading;
using System.Runtime.CompilerServices;


namespace Weltador.Cloud.AdminDb
{
    public class CloudadminDataSource
    {
        /// <summary>
        /// This truncates rather than rounds: 12:00:00.987 becomes 12:00:00.980. Ticks below a
        /// millisecond are dropped, and the result's Kind is Unspecified, not Utc.
        /// </summary>
        public static DateTime NowUtc
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                int roundedMilliseconds = (now.Millisecond / 10) * 10; // Round down to lower multiple of 10, compatible with other sql server...
                DateTime roundedNow = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, roundedMilliseconds);

                return roundedNow;
            }
        }


        public static DateTime Now
        {
            get
            {
                DateTime now = DateTime.Now;
                int roundedMilliseconds = (now.Millisecond / 10) * 10; // Round down to lower multiple of 10, compatible with other sql server...
                DateTime roundedNow = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, roundedMilliseconds);

                return roundedNow;
            }
        }


        /// <summary>
        /// The order of the getter matters: the request checks may replace the thread's context
        /// first, and only after that is a context created for a thread that has none.
        /// </summary>
        public static cloudadminEntities Context
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    // Items lives for one request, so the flag is missing on the first read of
                    // each request. That first read disposes and replaces the thread's previous
                    // context, and later reads in the same request reuse the new one.
                    if (HttpContext.Current.Items["CloudAdminEntitiesCreated"] == null)
                    {
                        InitializeContext();
                        HttpContext.Current.Items["CloudAdminEntitiesCreated"] = "Added";
                    }
                }
                //WCF works with threads, different from HttpContext, so need different code to mimic it
                else if (OperationContext.Current != null && OperationContext.Current.RequestContext != null)
                {
                    // The request context's hash code serves as a request id. When it differs from
                    // the id stored for this thread, for example when a thread moves from request
                    // A to request B, the context is rebuilt.
                    int reqID = OperationContext.Current.RequestContext.GetHashCode();
                    if (!requestId.IsValueCreated || requestId.Value != reqID)
                    {
                        InitializeContext();
                        requestId.Value = reqID;
                    }
                }
                if (!context.IsValueCreated)
                {
                    context.Value = new cloudadminEntities();
                }
                return context.Value;
            }
            set
            {
                context.Value = value;
            }
        }

        /// <summary>
        /// Detaches only Unchanged and Modified entries, so Added and Deleted entries stay tracked.
        /// Pending changes on Modified entries that are detached here are never saved.
        /// </summary>
        public static void ClearContext()
        {
            foreach (var entry in Context.ObjectStateManager.GetObjectStateEntries(EntityState.Unchanged | EntityState.Modified))
            {
                Context.Detach(entry.Entity);
            }
        }

        /// <summary>
        /// Disposal errors are swallowed so that a broken old context cannot stop a fresh one from
        /// being installed.
        /// </summary>
        private static void InitializeContext()
        {
            if (context.IsValueCreated)
            {
                try
                {
                    context.Value.Dispose();
                }
                catch
                {
                }
            }
            context.Value = new cloudadminEntities();
        }

        private static ThreadLocal<cloudadminEntities> context = new ThreadLocal<cloudadminEntities>();
        private static ThreadLocal<Int32> requestId = new ThreadLocal<Int32>();

        private bool useDetachTable = false;
        public bool UseDetachTable
        {
            get
            {
                return useDetachTable;
            }
            set
            {
                useDetachTable = value;
            }
        }

        /// <summary>
        /// Filled by the first Insert and reused after that, so every later Insert on this instance
        /// targets that same entity set whatever the object's type.
        /// </summary>
        private string entitySetName;

        #region Constructor
        public CloudadminDataSource()
        {
        }

        private string entityConnectionString;

        /// <summary>
        /// Installs a context on this connection string only if the thread has none yet, but always
        /// keeps the string for GetContext.
        /// </summary>
        public CloudadminDataSource(string entityConnectionString)
        {
            this.entityConnectionString = entityConnectionString;
            if (!context.IsValueCreated)
            {
                Context = new cloudadminEntities(new System.Data.EntityClient.EntityConnection(entityConnectionString));
            }
        }

        /// <summary>
        /// Overwrites the calling thread's shared context with the supplied one, so every other
        /// data source on this thread uses it too.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.Synchronized)]
        public CloudadminDataSource(cloudadminEntities adminContext)
        {
            Context = adminContext;
        }

        /// <summary>
        /// Returns a new context without affecting the global Context
        /// NOTE: callers are responbsible for invoking Dispose() on the returned context!
        /// </summary>
        /// <returns></returns>
        public cloudadminEntities GetContext()
        {
            if (!String.IsNullOrEmpty(entityConnectionString))
            {
                return new cloudadminEntities(new System.Data.EntityClient.EntityConnection(entityConnectionString));
            }
            else
            {
                return new cloudadminEntities();
            }
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Adds, saves and detaches in one step. It returns true on success and otherwise throws,
        /// so it never returns false.
        /// </summary>
        public bool Insert(EntityObject entityObject)
        {
            try
            {
                entitySetName = entitySetName ?? GetEntitySetName(entityObject);
                Context.AddObject(entitySetName, entityObject);
                Context.SaveChanges();
                Context.Detach(entityObject);
                return true;
            }
            catch (Exception e)
            {
                Context.Detach(entityObject);
                throw e;
            }

        }

        /// <summary>
        /// Marks the whole entity Modified, so every scalar property is written, not only the
        /// changed ones.
        /// </summary>
        public bool Update(EntityObject entityObject)
        {
            try
            {
                String entitySet = GetEntitySet(entityObject);

                if (!IsPresent(entityObject))
                {
                    Context.AttachTo(entitySet, entityObject);
                }
                Context.ObjectStateManager.ChangeObjectState(entityObject, System.Data.EntityState.Modified);
                Context.SaveChanges();
                Context.Detach(entityObject);
                return true;
            }
            catch (OptimisticConcurrencyException)
            {
                // On a concurrency conflict the object is overwritten with the database values and
                // false is returned. The entity stays attached, so the caller can retry.
                Context.Refresh(RefreshMode.StoreWins, entityObject);
                return false;
            }
            catch (Exception e)
            {
                Context.Detach(entityObject);
                throw e;
            }

        }

        /// <summary>
        /// Matches the runtime class name against the entity sets of the conceptual container and
        /// takes the first. If nothing matches, First throws InvalidOperationException.
        /// </summary>
        public string GetEntitySet(EntityObject obj)
        {
            string className = obj.GetType().Name;
            return Context.MetadataWorkspace.GetEntityContainer(Context.DefaultContainerName, DataSpace.CSpace)
                .BaseEntitySets.Where(meta => meta.ElementType.Name == className)
                .Select(meta => meta.Name).First();
        }

        /// <summary>
        /// Unlike Insert and Update, this does not detach on success; SaveChanges itself removes
        /// the deleted entity from tracking.
        /// </summary>
        public bool Delete(EntityObject entityObject)
        {
            try
            {
                String entitySet = GetEntitySet(entityObject);
                if (!IsPresent(entityObject))
                {
                    Context.AttachTo(entitySet, entityObject);
                }
                Context.ObjectStateManager.ChangeObjectState(entityObject, System.Data.EntityState.Deleted);
                Context.SaveChanges();
                return true;
            }
            catch (Exception e)
            {
                Context.Detach(entityObject);
                throw e;
            }
        }

        public void Detach(EntityObject entityObject)
        {
            Context.Detach(entityObject);
        }

        public void Refresh(EntityObject entityObject)
        {
            Context.Refresh(RefreshMode.StoreWins, entityObject);
        }

        /// <summary>
        /// Resolves the type through ObjectContext.GetObjectType before matching names. Single
        /// throws if no entity set matches or if more than one does.
        /// </summary>
        private static string GetEntitySetName(object entity)
        {
            Type entityType = ObjectContext.GetObjectType(entity.GetType());
            if (entityType == null)
                throw new InvalidOperationException("Not an entity");

            return
                Context.MetadataWorkspace.GetEntityContainer(Context.DefaultContainerName, DataSpace.CSpace).
                    BaseEntitySets.Where(entitySet => entitySet.ElementType.Name.Equals(entityType.Name)).
                    Select(entitySet => entitySet.Name).
                    Single();
        }

        /// <summary>
        /// An entity with no key, such as a new object, always counts as absent, so Update and
        /// Delete attach it.
        /// </summary>
        internal bool IsPresent(EntityObject entityObject)
        {
            ObjectStateManager objectStateManager = Context.ObjectStateManager;
            ObjectStateEntry foundInContext = null;

            EntityKey key = entityObject.EntityKey;
            return key != null && objectStateManager.TryGetObjectStateEntry(key, out foundInContext);
        }

        #endregion Methods
    }
}
