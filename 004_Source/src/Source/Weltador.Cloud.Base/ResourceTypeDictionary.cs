namespace Weltador.Cloud.Base
{
    using Weltador.Cloud.ObjectModel;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// Represents a dictionary of resource types.
    /// For optimization.
    /// </summary>
    public class ResourceTypeDictionary
    {
        #region Fields

        /// <summary>
        /// The resource types available.
        /// </summary>
        private Dictionary<string, Type> mResourceTypes;

        #endregion

        /// <summary>
        /// Constructs a ResourceTypeDictionary.
        /// </summary>
        public ResourceTypeDictionary()
        {
            mResourceTypes = new Dictionary<string, Type>();
        }

        /// <summary>
        /// Puts the specified type in the resource type list.
        /// </summary>
        /// <param name="type">The type to add.</param>
        /// <exception cref="System.Exception">If the Resource Type cannot be instantiated.</exception>
        public void Put(Type type)
        {
            try
            {
                // The type is instantiated only to prove it can be created and cast to Resource;
                // the instance is discarded. If this throws, nothing is registered.
                Resource tempResource = (Resource)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps constructor exceptions in TargetInvocationException. Unwrapping
                // lets callers see the constructor's own exception.
                throw ex.InnerException ?? ex;
            }

            // This is double-checked: the outer test skips the lock when the type is known, and
            // the inner one catches a concurrent add. The key is FullName, so the first type with
            // a given full name wins and later ones are ignored.
            if (!mResourceTypes.ContainsKey(type.FullName))
            {
                lock (mResourceTypes)
                {
                    if (!mResourceTypes.ContainsKey(type.FullName))
                    {
                        mResourceTypes.Add(type.FullName, type);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a resource type from the resource identifier.
        /// </summary>
        /// <param name="resourceIdentifier">The resource identifier to get the type for.</param>
        /// <returns>The resource type for the identifier.</returns>
        public Type Get(string resourceIdentifier)
        {
            Type foundResource = null;

            // The lookup is exact and case-sensitive by full type name. Unknown identifiers return
            // null.
            if (mResourceTypes.TryGetValue(resourceIdentifier, out foundResource))
            {
                return foundResource;
            }

            return null;
        }

        /// <summary>
        /// Clears the resource dictionary.
        /// </summary>
        public void Clear()
        {
            mResourceTypes.Clear();
        }
    }
}
