using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// Class that handles Insert, Update Delete and Queries
    /// </summary>
    public class VendorDataSource : IDisposable
    {
        protected cloudadminEntities mContext;
        #region Constructors

        /// <summary>
        /// This constructor maintains it's own database context
        /// </summary>
        public VendorDataSource()
        {
            // Dispose disposes mContext whichever constructor set it, including a context passed
            // in by the caller.
            mContext = new cloudadminEntities();
        }

        /// <summary>
        /// This constructor accepts a data context. Currently used for using a saved context => optimistic confirrency collisions
        /// </summary>
        public VendorDataSource(cloudadminEntities context)
        {
            mContext = context;
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {
            if (mContext != null)
            {
                mContext.Dispose();
                // Clearing the field makes a repeated Dispose do nothing; other calls after
                // Dispose fail.
                mContext = null;
            }
        }
        #endregion

        #region Select

        /// <summary>
        /// Returns the contents of the table
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Vendor> Select()
        {
            IQueryable<Vendor> tbs = from si in mContext.vendor_tab
                                     select si;
            // ToList materialises the rows so the result stays usable after Dispose.
            return tbs.ToList();
        }
        #endregion

        #region Exists

        /// <summary>
        /// Returns true if the table currently contains the ID
        /// </summary>
        /// <param name="vendorId"></param>
        /// <returns></returns>
        public Boolean Exists(string vendorId)
        {
            IQueryable<Vendor> tbs = from si in mContext.vendor_tab
                                       where si.vendor_id == vendorId
                                       select si;
            // Any only checks for existence; no vendor is loaded.
            return tbs.Any();
        }
        #endregion

        #region Delete

        /// <summary>
        /// Delete the instance that is passed
        /// </summary>
        /// <param name="instance"></param>
        public void Delete(Vendor instance)
        {
            // Attach and mark Deleted removes the row by key without loading it first. Attach
            // throws if an entity with the same key is already tracked.
            mContext.vendor_tab.Attach(instance);
            mContext.ObjectStateManager.ChangeObjectState(instance, System.Data.EntityState.Deleted);
            mContext.SaveChanges();
        }
        #endregion

        #region Update

        /// <summary>
        /// Update the instance that is passed
        /// Throws OptimisticConcurrencyException
        /// </summary>
        /// <param name="instance"></param>
        public void Update(Vendor instance)
        {
            {
                mContext.vendor_tab.Attach(instance);
                mContext.ObjectStateManager.ChangeObjectState(instance, System.Data.EntityState.Modified);
                // ClientWins keeps the caller's values but takes the stored values as originals,
                // so every property is written and the concurrency check uses the row just read.
                mContext.Refresh(System.Data.Objects.RefreshMode.ClientWins, instance);
                mContext.SaveChanges();
            }
        }
        #endregion

        #region Insert

        /// <summary>
        /// Insert the instance that is passed
        /// </summary>
        /// <param name="instance"></param>
        public void Insert(Vendor instance)
        {
            mContext.vendor_tab.Attach(instance);
            // Attaching and then marking Added inserts the instance with the key values it already
            // carries.
            mContext.ObjectStateManager.ChangeObjectState(instance, System.Data.EntityState.Added);
            mContext.SaveChanges();
        }
        #endregion
    }
}
