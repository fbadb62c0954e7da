using System.Data.Objects;
using System.Linq;

namespace Weltador.Cloud.AdminDb
{
    /// <summary>
    /// Handles querying, inserting, attaching and detaching vendors
    /// </summary>
    public class VendorDataSource2 : CloudadminDataSource
    {
        /// <summary>
        /// Gets a vendor
        /// </summary>
        public Vendor Get(string vendorId)
        {
            var prev = Context.vendor_tab.MergeOption;
            // Switch to NoTracking so the returned vendor is not tracked; restore the previous
            // option in finally even on error.
            Context.vendor_tab.MergeOption = MergeOption.NoTracking;
            try
            {
                return (from v in Context.vendor_tab
                        where v.vendor_id == vendorId
                        select v).FirstOrDefault();
            }
            finally
            {
                Context.vendor_tab.MergeOption = prev;
            }
        }

        /// <summary>
        /// Inserts the specified vendor into the context.
        /// </summary>
        public void Insert(Vendor v)
        {
            // With a null vendor, SaveChanges still flushes other pending changes.
            if (v != null)
            {
                Context.vendor_tab.AddObject(v);
            }

            try
            {
                Context.SaveChanges();
            }
            catch
            {
                if (v != null)
                {
                    // Detach the failed vendor so the shared context does not retry the insert on
                    // the next SaveChanges.
                    Context.vendor_tab.Detach(v);
                }

                throw;
            }
        }

        /// <summary>
        /// Attaches the specified vendor POCO to the context.
        /// </summary>
        public void Attach(Vendor v)
        {
            Context.vendor_tab.Attach(v);
        }

        /// <summary>
        /// Detaches the specified vendor POCO from the context.
        /// </summary>
        public void Detach(Vendor v)
        {
            Context.vendor_tab.Detach(v);
        }
    }
}
