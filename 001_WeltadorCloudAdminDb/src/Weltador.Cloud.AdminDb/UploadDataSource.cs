using System;
using System.Linq;
using System.Data;

namespace Weltador.Cloud.AdminDb
{
    public class UploadDataSource : CloudadminDataSource
    {
        /// <summary>
        /// The returned upload is not tracked. It must be passed to Attach before changes made to
        /// it are saved by Update.
        /// </summary>
        public Upload Get(String uploadID)
        {
            System.Data.Objects.MergeOption prevSetting = Context.upload_tab.MergeOption;
            Context.upload_tab.MergeOption = System.Data.Objects.MergeOption.NoTracking;
            try
            {
                return Context.upload_tab.Where(u => u.UploadID == uploadID).FirstOrDefault();
            }
            finally
            {
                Context.upload_tab.MergeOption = prevSetting;
            }
        }

        public void Attach(Upload upload)
        {
            Context.upload_tab.Attach(upload);
        }

        public void Detach(Upload upload)
        {
            Context.upload_tab.Detach(upload);
        }

        /// <summary>
        /// Updates the Entity Changes in the Database.
        /// This method will detect entity changes before saving
        /// </summary>
        /// <param name="upload"></param>
        /// <returns>True if the changes were saved</returns>
        public bool Update(Upload upload)
        {
            try
            {
                Context.SaveChanges();
                return true;
            }
            catch (System.Data.OptimisticConcurrencyException)
            {
                return false;
            }
            catch
            {
                Context.upload_tab.Detach(upload);
                throw;
            }
        }

        /// <summary>
        /// Every failure, including a concurrency conflict, detaches the upload and rethrows.
        /// </summary>
        public void Update2(Upload upload)
        {
            try
            {
                Context.SaveChanges();
            }
            catch
            {
                Context.upload_tab.Detach(upload);
                throw;
            }
        }

        /// <summary>
        /// Insert a new Upload. The command might fail if the Original Upload has already been inserted
        /// by some other process. In this case we will throw an exception. This might happen if an upload has also arrived
        /// via the nexus. In this arrives later we will want to gracefully ignore it
        /// </summary>
        /// <param name="upload">The new upload</param>
        /// <returns>true if the insert was successful</returns>
        public bool Insert(Upload upload)
        {
            if (upload != null)
                Context.upload_tab.AddObject(upload);
            try
            {
                Context.SaveChanges();
                return true;
            }
            catch (System.Data.OptimisticConcurrencyException) // Original Upload might have been inserted before
            {
                if (upload == null)
                    return false;
                else
                {
                    Context.upload_tab.Detach(upload);
                    throw;
                }
            }
            catch
            {
                if (upload != null)
                    Context.upload_tab.Detach(upload);
                throw;
            }
        }

        public void Delete(Upload upload)
        {
            // DeleteObject needs a tracked entity, so an upload read by Get is attached first.
            if (upload.EntityState == System.Data.EntityState.Detached)
                Context.upload_tab.Attach(upload);
            Context.upload_tab.DeleteObject(upload);
            try
            {
                Context.SaveChanges();
            }
            catch (OptimisticConcurrencyException)
            {
                Context.upload_tab.Detach(upload);
            }
        }
    }
}
