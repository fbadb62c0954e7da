/*
 * Maps the public properties of derived resources onto server view columns and package methods,
 * and carries them to and from JSON. The first construction of each concrete type reflects over
 * its attributes into a shared MetaData entry. Its field, child and parameter lists then drive the
 * later steps: Fill copies incoming values into properties, CreateServerSelect and Get turn
 * properties into a bound select, ToResourceList turns result rows back into instances, and
 * Serialize flattens an instance into a dictionary. Server calls need SetContext or the copying
 * constructor first, because they go through the stored customer server under the stored username;
 * SetContext also pushes that context down into child resource lists. JSON fills run under the
 * invariant culture, with settings whose error handler moves unmatched members into DynamicFields
 * using raw text kept per thread.
 */
using Weltador.Cloud.Scripting;
using Weltador.Cloud.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.Script.Serialization;

namespace Weltador.Cloud.ObjectModel
{

#pragma warning disable CS0659

    /// <summary>
    /// Base class for returning instances of datatypes as serializable objects.
    /// Resources are sent over the wire as data.
    /// </summary>
    public abstract class Resource
    {
        /// <summary>
        /// These names label the arguments of the server method calls in DoNew, DoModify and
        /// DoRemove. ATTR also links the concat select in DoNew to the prepare call's argument of
        /// that name, so both sides must use the same constant.
        /// </summary>
        private const string OBJID = "OBJID";
        private const string OBJVERSION = "OBJVERSION";
        private const string ATTR = "ATTR";
        private const string INFO = "INFO";

        /// <summary>
        /// Holds one MetaData per concrete resource type, shared by all instances of that type. The
        /// constructor looks it up and fills it while holding a lock on this dictionary.
        /// </summary>
        private static Dictionary<Type, MetaData> metaDataCache = new Dictionary<Type, MetaData>();
        /// <summary>
        /// The value is static and per thread, so it belongs to the thread rather than the
        /// instance. It holds the last JSON read by InnerFill on this thread, which
        /// JsonErrorHandler parses while that same fill is still running.
        /// </summary>
        private static ThreadLocal<string> mRawJsonText = new ThreadLocal<string>();

        /// <summary>
        /// Set only by Fill(Dictionary). CreateServerSelect binds any field whose name appears
        /// here, even when the field's value is null.
        /// </summary>
        private Dictionary<string, object> mParameters = null;
        /// <summary>
        /// Points to this type's shared entry in metaDataCache, so anything changed through it is
        /// seen by every instance of the same type.
        /// </summary>
        internal MetaData metaData = null;
        private ClientInfo mClientInfo;
        private App mApp;

        private string mUsername = null;
        private CustomerServer mCustomerServer = null;
        private string mClientLocale;

        /// <summary>
        /// Parsed from RawJsonText the first time JsonErrorHandler handles an error for this
        /// instance, then reused for all later errors on it.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject mJsonObject;

        /// <summary>
        /// May be null; ServiceInstanceId, SystemName and the SetCloudTransactionCompleted
        /// overloads then return null or do nothing.
        /// </summary>
        private TransactionTrackerBase mTransactionTracker = null;

        /// <summary>
        /// Gets or sets the raw json text. This is used to be able to process the json for unknown fields.
        /// </summary>
        /// <value>
        /// The raw json text.
        /// </value>
        [JsonIgnore]  //We don't want to serialize the actual text to send to other clients, since it can be fairly large.
        public string RawJsonText
        {
            // Reads the current thread's slot, so text set on one thread is not visible from
            // another, even for the same instance.
            get { return mRawJsonText.Value; }
            set { mRawJsonText.Value = value; }
        }

        /// <summary>
        /// Gets the username associated with this datatype instance.
        /// </summary>
        [JsonIgnore]
        public string Username
        {
            get
            {
                return mUsername;
            }
        }

        /// <summary>
        /// Service instance of the logged in user
        /// </summary>
        [JsonIgnore]
        protected int? ServiceInstanceId
        {
            get
            {
                if (mTransactionTracker == null)
                {
                    return null;
                }
                return mTransactionTracker.ServiceInstanceId;
            }
        }

        /// <summary>
        /// System name of the logged in user
        /// </summary>
        [JsonIgnore]
        protected string SystemName
        {
            get
            {
                if (mTransactionTracker == null)
                {
                    return null;
                }
                return mTransactionTracker.SystemId;
            }
        }

        /// <summary>
        /// Fields received that have no matching property on the resource.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, object> DynamicFields { get; set; }

        /// <summary>
        /// Gets the client locale.
        /// </summary>
        /// <value>The client locale.</value>
        [JsonIgnore]
        protected string ClientLocale
        {
            get
            {
                return mClientLocale;
            }
        }

        /// <summary>
        /// Gets the CustomerServer ApplicationVersion.
        /// </summary>
        /// <value>The ApplicationVersion.</value>
        [JsonIgnore]
        protected ApplicationVersion ApplicationVersion
        {
            get
            {
                // Without a customer server the getter falls back to the first member in
                // Enum.GetValues order, which is sorted by underlying value.
                if (mCustomerServer == null)
                {
                    // Should only happen in the client if the resource wasn't created with a context
                    return (ApplicationVersion)Enum.GetValues(typeof(ApplicationVersion)).GetValue(0);
                }
                else
                {
                    return mCustomerServer.ApplicationVersion;
                }
            }
        }

        /// <summary>
        /// Gets the CustomerServer BasePatchLevel.
        /// </summary>
        /// <value>The BasePatchLevel.</value>
        [JsonIgnore]
        protected ComponentPatchSet BasePatchLevel
        {
            get
            {
                // Without a customer server the patch level reports Unknown instead of throwing.
                if (mCustomerServer == null)
                {
                    // Should only happen in the client if the resource wasn't created with a context
                    return ComponentPatchSet.Unknown;
                }
                else
                {
                    return mCustomerServer.BasePatchSet;
                }
            }
        }

        /// <summary>
        /// Gets or sets the client info.
        /// </summary>
        /// <value>The client info.</value>
        [JsonIgnore]
        public ClientInfo ClientInfo
        {
            get
            {
                return mClientInfo;
            }
            set
            {
                mClientInfo = value;
            }
        }

        /// <summary>
        /// Gets or sets the app.
        /// </summary>
        /// <value>The app.</value>
        [JsonIgnore]
        public App App
        {
            get
            {
                return mApp;
            }
            set
            {
                mApp = value;
            }
        }

        /// <summary>
        /// Represents the Resource.
        /// </summary>
        public Resource()
        {
            // Created before the metadata step, so DynamicFields is never null when Serialize or
            // JsonErrorHandler use it.
            DynamicFields = new Dictionary<string, object>();
            // The lookup, the insert and the first reflection pass all run under the dictionary
            // lock. Two threads constructing a new type for the first time therefore cannot both
            // add an entry or both build the lists.
            lock (metaDataCache)
            {
                if (!metaDataCache.TryGetValue(this.GetType(), out metaData))
                {
                    metaData = new MetaData();
                    metaDataCache.Add(this.GetType(), metaData);
                }
                // A null reflectedFieldCache marks an entry whose lists are not built yet. The
                // test is repeated under the entry's own lock before the four lists are created
                // empty and handed to CreateFieldCache.
                if (metaData.reflectedFieldCache == null)
                {
                    lock (metaData)
                    {
                        if (metaData.reflectedFieldCache == null)
                        {
                            metaData.reflectedFieldCache = new List<Pair<PropertyInfo, FieldAttribute>>();
                            metaData.reflectedParameterCache = new List<Pair<PropertyInfo, ParameterAttribute>>();
                            metaData.childResourceCache = new List<Pair<PropertyInfo, FieldAttribute>>();
                            metaData.serializableProperties = new List<string>();
                            CreateFieldCache(metaData);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Represents the Resource instance, creating the new instance with context set up from the contextFromResource.
        /// </summary>
        /// <param name="contextFromResource">contextFromResource.</param>
        public Resource(Resource contextFromResource)
            : this()
        {
            // ClientInfo is not copied from the source, and App is assigned only after SetContext
            // returns. Child resources therefore receive this instance's own ClientInfo and App as
            // they are at the time of the call.
            SetContext(contextFromResource.mCustomerServer, contextFromResource.mUsername, contextFromResource.mTransactionTracker, contextFromResource.mClientLocale);
            this.App = contextFromResource.App;
        }

        /// <summary>
        /// Reads the type-level attributes, keeping only the first match and including inherited
        /// ones. It then sorts public instance properties into plain fields, child resource lists
        /// and parameters. It runs once per type, from the constructor, while the cache locks are
        /// held.
        /// </summary>
        private void CreateFieldCache(MetaData metaData)
        {
            //Class attributes
            if (metaData.viewAttribute == null)
            {
                //Base attributes this resource
                object[] attributes = GetType().GetCustomAttributes(typeof(ViewAttribute), true);
                if (attributes.Length > 0)
                {
                    // Only the first ViewAttribute is kept; CreateServerSelect takes its ViewName
                    // as the source of the select.
                    metaData.viewAttribute = (ViewAttribute)attributes[0];
                }
            }
            if (metaData.entityAttribute == null)
            {
                //Base attributes this resource
                object[] attributes = GetType().GetCustomAttributes(typeof(EntityAttribute), true);
                if (attributes.Length > 0)
                {
                    metaData.entityAttribute = (EntityAttribute)attributes[0];
                }
            }
            if (metaData.plsqlBlockAttribute == null)
            {
                //Base attributes this resource
                object[] attributes = GetType().GetCustomAttributes(typeof(PlsqlBlockAttribute), true);
                if (attributes.Length > 0)
                {
                    metaData.plsqlBlockAttribute = (PlsqlBlockAttribute)attributes[0];
                }
            }
            if (metaData.stateEvents == null)
            {
                Dictionary<string, StateEventAttribute> stateEvents = new Dictionary<string, StateEventAttribute>();

                // A state event without its own handler or package takes those of the entity
                // attribute. That is why the entity attribute is read above, before this loop.
                foreach (var stateEvent in (StateEventAttribute[])GetType().GetCustomAttributes(typeof(StateEventAttribute), true))
                {
                    if (metaData.entityAttribute != null)
                    {
                        //Use entity attribute handler and pacakge if the event's own are not set
                        if (string.IsNullOrEmpty(stateEvent.HandlerName))
                        {
                            stateEvent.HandlerName = metaData.entityAttribute.HandlerName;
                        }
                        if (string.IsNullOrEmpty(stateEvent.PackageName))
                        {
                            stateEvent.PackageName = metaData.entityAttribute.PackageName;
                        }
                    }
                    // Keyed by StateEventMethod. Two events with the same method name make
                    // Dictionary.Add throw ArgumentException, which aborts construction of the
                    // resource.
                    stateEvents.Add(stateEvent.StateEventMethod, stateEvent);
                }
                metaData.stateEvents = stateEvents;
            }
            
            //Fields
            foreach (PropertyInfo propInfo in GetType().GetProperties(BindingFlags.Public| BindingFlags.Instance))
            {
                object[] attributes = propInfo.GetCustomAttributes(typeof(FieldAttribute), true);
                if (attributes.Length > 0)
                {
                    //Check if the field can be ignored for serialization
                    if (!((FieldAttribute)attributes[0]).IgnoreInResult)
                    {
                        metaData.serializableProperties.Add(propInfo.Name);
                    }
                    // Properties typed exactly List<T>, with T derived from Resource, are
                    // children. They are flagged IsListField so that Serialize and
                    // GetChildResources pick them up, and they are kept out of the column list.
                    if (IsResourceList(propInfo))
                    {
                        // The test compares exact types, so an attribute class derived from
                        // ChildResourceFieldAttribute is rejected here too.
                        if (((FieldAttribute)attributes[0]).GetType() != typeof(ChildResourceFieldAttribute))
                        {
                            throw new ArgumentException("Child resources can only be marked with ChildResourceFieldAttribute's");
                        }
                        ((FieldAttribute)attributes[0]).IsListField = true;
                        //Children
                        metaData.childResourceCache.Add(new Pair<PropertyInfo, FieldAttribute>(propInfo, (FieldAttribute)attributes[0]));
                    }
                    else
                    {
                        // Any other property with a FieldAttribute, including lists of
                        // non-resource types, maps to a single column.
                        metaData.reflectedFieldCache.Add(new Pair<PropertyInfo, FieldAttribute>(propInfo, (FieldAttribute)attributes[0]));
                    }
                }
            }

            //Parameters
            foreach (PropertyInfo propInfo in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Parameters are collected independently of fields; only the first
                // ParameterAttribute on a property is kept.
                object[] attributes = propInfo.GetCustomAttributes(typeof(ParameterAttribute), true);
                if (attributes.Length > 0)
                {
                    metaData.reflectedParameterCache.Add(new Pair<PropertyInfo, ParameterAttribute>(propInfo, (ParameterAttribute)attributes[0]));
                }
            }
        }

        /// <summary>
        /// Selects every eligible column of the view. A where condition is added for each field
        /// that is a parent key while bindToParent is set, is named in mParameters, or holds a
        /// non-null value.
        /// </summary>
        private ServerSelect CreateServerSelect(int pageSize, int page, bool bindToParent)
        {
            ServerSelect serverSelect = new ServerSelect("ResourceSelect");
            string bufUsingSelect = metaData.viewAttribute.ViewName;
            string bufSelect = "select ";
            string bufWhere = "where ";

            foreach (var field in metaData.reflectedFieldCache)
            {
                // Fields marked IgnoreInServerCalls and fields with ChildResourceFieldAttribute
                // are neither selected nor used as filters.
                if (!field.Second.IgnoreInServerCalls && !(field.Second is ChildResourceFieldAttribute))
                {
                    bufSelect += field.Second.ColumnName + ", ";
                    // A parent key is bound to the name of the parent's column, not to a local
                    // value, and that name is recorded in ParentLinks. When bindToParent is false,
                    // parent keys fall through to the value branches below.
                    if (field.Second.ParentKey && bindToParent)
                    {
                        bufWhere += field.Second.ColumnName + " = :" + field.Second.ParentColumnName + " AND ";
                        serverSelect.ParentLinks.Add(field.Second.ParentColumnName);
                    }
                    else if (mParameters != null && mParameters.ContainsKey(field.First.Name))
                    {
                        bufWhere += field.Second.ColumnName + " = :" + field.Second.ColumnName + " AND ";
                        serverSelect.SetBindVariable(field.Second.ColumnName, field.First.GetValue(this, null));
                    }
                    else if (field.First.GetValue(this, null) != null)
                    {
                        bufWhere += field.Second.ColumnName + " = :" + field.Second.ColumnName + " AND ";
                        serverSelect.SetBindVariable(field.Second.ColumnName, field.First.GetValue(this, null));
                    }
                }

            }
            // Example: field A (column COL_A, value 5) and field B (column COL_B, null, not in
            // mParameters) over view V. They build "select COL_A, COL_B, " and "where COL_A =
            // :COL_A AND ", which trim to "select COL_A, COL_B from V where COL_A = :COL_A". With
            // no conditions, "where " is dropped.
            if (bufWhere.EndsWith(" AND "))
            {
                bufWhere = bufWhere.Substring(0, bufWhere.Length - 5);
            }
            else
            {
                bufWhere = "";
            }
            // Removes the comma and space after the last column.
            bufSelect = bufSelect.Substring(0, bufSelect.Length - 2);
            bufSelect += " from " + bufUsingSelect + " " + bufWhere;

            serverSelect.Statement = bufSelect;
            serverSelect.PageSize = pageSize;
            serverSelect.Page = page;
            return serverSelect;
        }

        /// <summary>
        /// True only for properties that carry a FieldAttribute whose IgnoreInResult is false; the
        /// lookup is a linear search of the per-type list.
        /// </summary>
        private bool isSerializable(string propertyName)
        {
            return metaData.serializableProperties.Contains(propertyName);
        }

        /// <summary>
        /// Returns the element type only for List&lt;T&gt; itself. Arrays, IList&lt;T&gt; and
        /// classes derived from List&lt;T&gt; give null.
        /// </summary>
        private Type GetListGenericType(PropertyInfo pi)
        {
            var type = pi.PropertyType;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        private bool IsResourceList(PropertyInfo pi)
        {
            Type genericType = GetListGenericType(pi);
            if (genericType == null)
            {
                return false;
            }
            else
            {
                return IsResource(genericType);
            }
        }

        /// <summary>
        /// Walks base types up to object; an interface has a null base type, which also ends the
        /// loop. Example: a class Order derived from Resource yields Order, then Resource, and
        /// returns true; string yields string, then object, and returns false.
        /// </summary>
        private bool IsResource(Type toCheck)
        {
            Type resourceType = typeof(Resource);
            while ((toCheck != typeof(object)) && (toCheck != null))
            {
                if (toCheck == resourceType)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Builds a list of Resource based on the serverResultSet.
        /// </summary>
        /// <param name="resultSet">Contains the ServerResultSet.</param>
        /// <returns>ResourceList.</returns>
        protected ResourceList ToResourceList(ServerResultSet resultSet)
        {
            ResourceList resourceList = new ResourceList();
            //Cache indexes for columns being extracted.
            List<int> indexes = new List<int>();
            // Column indexes are looked up once, in reflectedFieldCache order, so indexes[so]
            // pairs with reflectedFieldCache[so]. An index of -1 marks a column missing from the
            // result, and the matching property keeps its default.
            foreach (var field in metaData.reflectedFieldCache)
            {
                indexes.Add(resultSet.GetColumnIndex(field.Second.ColumnName));
            }

            for (int i = 0; i < resultSet.RowCount; i++)
            {
                // Each row gets a new instance of the runtime type through its parameterless
                // constructor. That instance has no context, so it needs SetContext before it
                // makes server calls.
                Resource resource = (Resource)Activator.CreateInstance(this.GetType());
                for (int so = 0; so < metaData.reflectedFieldCache.Count; so++)
                {
                    if (indexes[so] > -1)
                    {
                        Pair<PropertyInfo, FieldAttribute> pair = metaData.reflectedFieldCache[so];
                        object value = resultSet[i, indexes[so]];
                        // Null values and values whose text is empty are skipped, leaving the
                        // property as the new instance's constructor set it.
                        if ((value != null) && (!string.IsNullOrEmpty(value.ToString())))
                        {
                            object converted;
                            // Binary data is assigned as is. Strings go straight to
                            // TypeConverter.Convert for the property type, while other values
                            // first pass through the two-argument overload with false.
                            if (value is byte[])
                            {
                                converted = value;
                            }
                            else
                            {
                                converted = TypeConverter.Convert((value is string ? value : TypeConverter.Convert(value, false)), pair.First.PropertyType);
                            }
                            pair.First.SetValue(resource, converted, null);
                        }
                    }
                }
                // Child rows arrive as a nested result set in a column named after the child type,
                // the same name Get gives each child select. A throwaway instance of the child
                // type converts the nested set recursively, and the children are appended to this
                // row's list, which must already be non-null.
                foreach (var field in metaData.childResourceCache)
                {
                    var resourceType = GetListGenericType(field.First);
                    // Example: a property of type List<OrderLine> is read from the column
                    // OrderLine of the current row.
                    string columnName = resourceType.Name;
                    ServerResultSet childResourceResult = resultSet[i, columnName] as ServerResultSet;
                    if (childResourceResult != null)
                    {
                        ResourceList resourceList2 = ((Resource)Activator.CreateInstance(resourceType)).ToResourceList(childResourceResult);
                        var childList = field.First.GetValue(resource, null) as System.Collections.IList;
                        foreach (Resource childResource in resourceList2)
                        {
                            childList.Add(childResource);
                        }
                    }
                }
                resourceList.Add(resource);

            }
            return resourceList;
        }

        /// <summary>
        /// Flattens the instance into name/value pairs keyed by property name. Plain fields come
        /// first, then child lists, then DynamicFields, each skipping entries marked
        /// IgnoreInResult.
        /// </summary>
        internal Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serialized = new Dictionary<string, object>();

            foreach (var field in metaData.reflectedFieldCache)
            {
                if (!field.Second.IgnoreInResult)
                {
                    object val = field.First.GetValue(this, null);
                    // Sentinel values become JSON-friendly: bytes become base-64 text, and NaN,
                    // int.MinValue and DateTime.MinValue become null.
                    if (val is byte[])
                    {
                        val = ScriptUtils.Base64FromByteArray((byte[])val);
                    }
                    if (val is double && double.IsNaN((double)val))
                    {
                        val = null;
                    }
                    if (val is int && (int)val == int.MinValue)
                    {
                        val = null;
                    }
                    if (val is DateTime)
                    {
                        DateTime dt = (DateTime)val;
                        if (dt == DateTime.MinValue) //JSON.net can't serialize null dates for some reason
                        {
                            val = null;
                        }
                        else if (dt.Kind == DateTimeKind.Unspecified)
                        {
                            val = new DateTime(dt.Ticks, DateTimeKind.Utc);
                        }
                    }
                    serialized.Add(field.First.Name, val);
                }
            }

            foreach (var field in metaData.childResourceCache)
            {
                if (!field.Second.IgnoreInResult)
                {
                    // Child items are copied into a new ResourceList. A null list is left out
                    // entirely rather than written as null.
                    if (field.Second.IsListField)
                    {
                        var valueObj = field.First.GetValue(this, null);
                        if (valueObj != null)
                        {
                            var value = (System.Collections.IEnumerable)valueObj;
                            ResourceList list = new ResourceList();
                            foreach (Resource resource in value)
                            {
                                list.Add(resource);
                            }
                            serialized.Add(field.First.Name, list);
                        }
                    }
                }
            }

            // Dynamic values get the same conversions as fields, so a DateTime or double captured
            // by JsonErrorHandler comes out the same way a typed field would.
            foreach (KeyValuePair<string, object> dyn in this.DynamicFields)
            {
                object val = dyn.Value;
                if (val is byte[])
                {
                    val = ScriptUtils.Base64FromByteArray((byte[])val);
                }
                if (val is double && double.IsNaN((double)val))
                {
                    val = null;
                }
                if (val is int && (int)val == int.MinValue)
                {
                    val = null;
                }
                if (val is DateTime)
                {
                    DateTime dt = (DateTime)val;
                    if (dt == DateTime.MinValue) //JSON.net can't serialize null dates for some reason
                    {
                        val = null;
                    }
                    else if (dt.Kind == DateTimeKind.Unspecified)
                    {
                        val = new DateTime(dt.Ticks, DateTimeKind.Utc);
                    }
                }
                // Dictionary.Add throws ArgumentException if a DynamicFields key equals a field or
                // child property name already added above.
                serialized.Add(dyn.Key, val);
            }

            return serialized;
        }

        /// <summary>
        /// Gets child resources of this resource.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;System.Collections.IEnumerable&gt;.</returns>
        protected List<System.Collections.IEnumerable> GetChildResources()
        {
            // Collects the non-null child lists themselves, not their items; SetContext iterates
            // each returned list in turn.
            List<System.Collections.IEnumerable> childResources = new List<System.Collections.IEnumerable>();
            foreach (var field in metaData.childResourceCache)
            {
                if (field.Second.IsListField)
                {
                    var valueObj = field.First.GetValue(this, null);
                    if (valueObj != null)
                    {
                        var value = (System.Collections.IEnumerable)valueObj;
                        childResources.Add(value);
                    }
                }
            }
            return childResources;
        }

        /// <summary>
        /// Builds an attribute string based on this resource.
        /// </summary>
        /// <param name="includeKeys">if set to <c>true</c> includes primary keys.</param>
        /// <returns>System.String.</returns>
        protected string ToAttributeString(bool includeKeys)
        {
            AttributeString attributeString = new AttributeString();
            // The lock keeps these reads from interleaving with Fill(Dictionary), SetContext or
            // server calls on the same instance, which take the same lock. Null values and
            // IgnoreInAttr fields are left out, and includeKeys false also drops Key and ParentKey
            // fields.
            lock (this)
            {
                foreach (var field in metaData.reflectedFieldCache)
                {
                    if (!field.Second.IgnoreInAttr)
                    {
                        if (includeKeys || (!field.Second.Key && !field.Second.ParentKey))
                        {
                            object val = field.First.GetValue(this, null);
                            if (val != null)
                            {
                                attributeString.AddAttribute(field.Second.ColumnName, val);
                            }
                        }
                    }
                }
            }
            return attributeString.ToString();
        }

        /// <summary>
        /// Builds an attribute string based on this resource.
        /// </summary>
        /// <returns>System.String.</returns>
        protected string ToAttributeString()
        {
            // This overload includes keys; DoNew uses it, while DoModify asks for keys to be left
            // out.
            return ToAttributeString(true);
        }

        /// <summary>
        /// Converts the ServerSelect to a ResourceList.
        /// </summary>
        /// <param name="serverSelect">The server select.</param>
        /// <returns>ResourceList.</returns>
        protected ResourceList ToResourceList(ServerSelect serverSelect)
        {
            // Reads the result set of a select that has already been executed.
            return ToResourceList(serverSelect.ResultSet);
        }

        /// <summary>
        /// Confirms cloud transaction completion.
        /// </summary>
        /// <param name="txName">Name of the tx.</param>
        protected void SetCloudTransactionCompleted(string txName)
        {
            // Without a tracker the completion is silently skipped, as in the other three
            // overloads.
            if (mTransactionTracker != null)
            {
                mTransactionTracker.SetCloudTransactionCompleted(txName);
            }
        }

        /// <summary>
        /// Confirms cloud transaction completion.
        /// </summary>
        /// <param name="txName">Name of the tx.</param>
        /// <param name="timeLimit">The time limit.</param>
        protected void SetCloudTransactionCompleted(string txName, TimeSpan timeLimit)
        {
            if (mTransactionTracker != null)
            {
                mTransactionTracker.SetCloudTransactionCompleted(txName, timeLimit);
            }
        }

        /// <summary>
        /// Called after completion of a cloud transaction.
        /// </summary>
        /// <param name="txName">Name of the tx.</param>
        /// <param name="applicationTransactionId">The application transaction id.</param>
        protected void SetCloudTransactionCompleted(string txName, string applicationTransactionId)
        {
            if (mTransactionTracker != null)
            {
                mTransactionTracker.SetCloudTransactionCompleted(txName, applicationTransactionId);
            }
        }

        /// <summary>
        /// Called after completion of a cloud transaction.
        /// </summary>
        /// <param name="txName">Name of the tx.</param>
        /// <param name="applicationTransactionId">The application transaction id.</param>
        /// <param name="timeLimit">The time limit.</param>
        protected void SetCloudTransactionCompleted(string txName, string applicationTransactionId, TimeSpan timeLimit)
        {
            if (mTransactionTracker != null)
            {
                mTransactionTracker.SetCloudTransactionCompleted(txName, applicationTransactionId, timeLimit);
            }
        }

        /// <summary>
        /// Determines whether the specified view name is available.
        /// </summary>
        /// <param name="viewName">Name of the view.</param>
        /// <returns>true if the view name is available, false otherwise.</returns>
        protected bool IsViewAvailable(string viewName)
        {
            // mCustomerServer is read directly, so this and the other availability checks need
            // SetContext first; otherwise they throw NullReferenceException.
            return mCustomerServer.IsViewAvailable(this.Username, viewName);
        }

        /// <summary>
        /// Determines whether the specified method name is available.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <returns>true if the method name is available; otherwise, false.</returns>
        protected bool IsMethodAvailable(string methodName)
        {
            return mCustomerServer.IsMethodAvailable(this.Username, methodName);
        }

        /// <summary>
        /// Determines whether the specified activity name is available.
        /// </summary>
        /// <param name="activityName">Name of the activity.</param>
        /// <returns>true if the activity name is available; otherwise, false.</returns>
        protected bool IsActivityAvailable(string activityName)
        {
            return mCustomerServer.IsActivityAvailable(this.Username, activityName);
        }

        /// <summary>
        /// Gets the component info.
        /// </summary>
        /// <param name="ID">The identifier.</param>
        /// <returns>ApplicationComponent.</returns>
        protected ApplicationComponent GetComponentInfo(string ID)
        {
            return mCustomerServer.GetComponentInfo(ID);
        }

        /// <summary>
        /// Fills the instance with parameters provided in the NameValueCollection.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void Fill(NameValueCollection parameters)
        {
            // Matches values to fields by property name, not column name. Absent names leave the
            // property untouched. mParameters is not set here, so these values filter a select
            // only while they are non-null.
            foreach (var field in metaData.reflectedFieldCache)
            {
                string val = parameters.Get(field.First.Name);
                if (val != null)
                {
                    field.First.SetValue(this, TypeConverter.Convert(val, field.First.PropertyType), null);
                }
            }
        }

        /// <summary>
        /// Fills the instance with data provided by the Stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void Fill(Stream stream)
        {
            // A null stream leaves the instance as it is.
            if (stream != null)
            {
                var threadCurrentCulture = Thread.CurrentThread.CurrentCulture;
                // Parsing runs under the invariant culture, so numbers and dates in the JSON do
                // not depend on the thread's culture. The finally block restores the caller's
                // culture even when parsing throws.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                try
                {
                    InnerFill(stream);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = threadCurrentCulture;
                }
            }
        }

        /// <summary>
        /// Fills the instance with data provided by the Stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void InnerFill(Stream stream)
        {
            // Reads the whole stream to the end as text; an empty body leaves the instance
            // unchanged.
            var json = new StreamReader(stream).ReadToEnd();
            if (!string.IsNullOrEmpty(json))
            {
                // RawJsonText must be set before PopulateObject, because JsonErrorHandler parses
                // it while population is under way.
                this.RawJsonText = json;
                // When InnerFill is called directly, it skips the culture switch that Fill(Stream)
                // performs.
                JsonConvert.PopulateObject(json, this, GetSerializerSettings());
            }
        }

        /// <summary>
        /// Fills the instance with parameters provided.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        public void Fill(Dictionary<string, object> parameters)
        {
            lock (this)
            {
                // Keeps the dictionary itself, not a copy, for CreateServerSelect, then converts
                // the matching entries onto properties. The dictionary must not be null, since
                // ContainsKey is called on it.
                mParameters = parameters;
                foreach (var field in metaData.reflectedFieldCache)
                {
                    if (mParameters.ContainsKey(field.First.Name))
                    {
                        field.First.SetValue(this, TypeConverter.Convert(mParameters[field.First.Name], field.First.PropertyType), null);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the context for the instance. This is required when making server calls.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="username">The username.</param>
        /// <param name="transactionTracker">The transaction tracker.</param>
        /// <param name="clientLocale">The client locale.</param>
        public void SetContext(CustomerServer server, string username, TransactionTrackerBase transactionTracker, string clientLocale)
        {
            // Takes this instance's lock. The private overload it calls recurses into children
            // without taking their locks.
            lock (this)
            {
                SetContext(server, username, transactionTracker, clientLocale, this.ClientInfo, this.App);
            }
        }

        /// <summary>
        /// Stores the context and copies it to every item of every non-null child list, recursing
        /// through grandchildren, so the whole tree shares one server, user, tracker and locale.
        /// </summary>
        private void SetContext(CustomerServer server, string username, TransactionTrackerBase transactionTracker, string clientLocale, ClientInfo clientInfo, App app)
        {
            this.mCustomerServer = server;
            this.mUsername = username;
            this.mTransactionTracker = transactionTracker;
            this.mClientLocale = clientLocale;
            this.ClientInfo = clientInfo;
            this.App = app;
            foreach (System.Collections.IEnumerable childResource in GetChildResources())
            {
                foreach (Resource resource in childResource)
                {
                    resource.SetContext(server, username, transactionTracker, clientLocale, clientInfo, app);
                }
            }
        }

        /// <summary>
        /// Runs for each error raised while populating. When the current object is a resource, it
        /// looks up the failing token by its JSON path in the raw text. For scalar token types it
        /// stores the converted value in DynamicFields under the member name; objects, arrays and
        /// other kinds are dropped.
        /// </summary>
        private static void JsonErrorHandler(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs eventArgs)
        {
            Resource resource = eventArgs.CurrentObject as Resource;
            if (resource != null)
            {
                if (resource.mJsonObject == null)
                {
                    // Parsed once per instance and reused for later errors on it.
                    resource.mJsonObject = Newtonsoft.Json.Linq.JObject.Parse(resource.RawJsonText);
                }
                Newtonsoft.Json.Linq.JToken item = resource.mJsonObject.SelectToken(eventArgs.ErrorContext.Path);
                // Example: the body {"Extra": 3} with no Extra property raises a missing-member
                // error at path Extra. The token is Integer, so DynamicFields["Extra"] receives 3
                // converted to int.
                if (item.Type == Newtonsoft.Json.Linq.JTokenType.Date)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), TypeConverter.Convert(item.Value<DateTime>(), typeof(DateTime)));
                }
                else if (item.Type == Newtonsoft.Json.Linq.JTokenType.Float)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), TypeConverter.Convert(item.Value<Double>(), typeof(Double)));
                }
                else if (item.Type == Newtonsoft.Json.Linq.JTokenType.Integer)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), TypeConverter.Convert(item.Value<int>(), typeof(int)));
                }
                else if (item.Type == Newtonsoft.Json.Linq.JTokenType.String)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), TypeConverter.Convert(item.Value<string>(), typeof(string)));
                }
                else if (item.Type == Newtonsoft.Json.Linq.JTokenType.Boolean)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), TypeConverter.Convert(item.Value<bool>(), typeof(bool)));
                }
                else if (item.Type == Newtonsoft.Json.Linq.JTokenType.Null)
                {
                    resource.DynamicFields.Add(eventArgs.ErrorContext.Member.ToString(), null);
                }
            }
            // Every error is marked handled, so population continues past unknown members and bad
            // values instead of throwing out of Fill.
            eventArgs.ErrorContext.Handled = true;
        }

        private class ResourceContractResolver : DefaultContractResolver
        {
            /// <summary>
            /// Leaves out properties whose type is AppConfigurationBase or derives from it, so JSON
            /// neither reads nor writes them.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = base.CreateProperties(type, memberSerialization);

                var p = new List<JsonProperty>();
                foreach (var prop in props)
                {
                    if (!typeof(AppConfigurationBase).IsAssignableFrom(prop.PropertyType))
                        p.Add(prop);
                }

                return p;
            }
        }

        private class WeltadorJsonConverter : JsonConverter
        {
            //Converters cannot convert the value directly, so we need a list of the basic types.
            List<Type> supportedTypes = new List<Type> { typeof(byte[]), typeof(int), typeof(double), typeof(DateTime) };

            /// <summary>
            /// Handles exactly byte[], int, double and DateTime; nullable forms and other types use
            /// Json.NET's default handling.
            /// </summary>
            public override bool CanConvert(Type objectType)
            {
                return (supportedTypes.Contains(objectType));
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null is handed to TypeConverter.Convert together with the target type.
                if (reader.Value == null)
                {
                    return TypeConverter.Convert(reader.Value, objectType);
                }
                // A reader value already of the target type is returned unchanged.
                if (objectType.Equals(reader.Value.GetType()))
                {
                    return reader.Value;
                }
                // Example: JSON 42 for an int property arrives from the reader as a long, so it
                // skips the direct return. TypeConverter.Convert(value, true) turns it into text,
                // which is then converted to int. A JSON string is converted from its own text.
                string strValue;
                if (reader.Value is string)
                {
                    strValue = (string)reader.Value;
                }
                else
                {
                    strValue = TypeConverter.Convert(reader.Value, true);
                }
                return TypeConverter.Convert(strValue, objectType);
            }



            /// <summary>
            /// Writes the value as the base-64 text of a byte array.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(ScriptUtils.Base64FromByteArray((byte[])value));
            }
        }

        /// <summary>
        /// Gets the serializer settings.
        /// </summary>
        /// <returns>JsonSerializerSettings.</returns>
        public static JsonSerializerSettings GetSerializerSettings()
        {
            // Builds new settings on each call. The converter covers the basic types, the resolver
            // hides configuration properties, and JsonErrorHandler receives each error.
            var settings = new JsonSerializerSettings();
            settings.Converters = new List<JsonConverter>() { new WeltadorJsonConverter() };
            settings.ContractResolver = new ResourceContractResolver();
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;
            // The later assignment wins, so the effective mode is Error. Each JSON member without
            // a matching property raises an error, which JsonErrorHandler routes into
            // DynamicFields.
            settings.MissingMemberHandling = MissingMemberHandling.Error;
            settings.Error += JsonErrorHandler;
            return settings;
        }
        /// <summary>
        /// Convertes the Resource into a JavaScript Serialized object.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            JavaScriptSerializer jsSerializer = new JavaScriptSerializer();

            // MaxJsonLength comes from the MaxJsonLength app setting when it parses as an integer;
            // a missing or non-numeric setting keeps the serializer default.
            string maxJsonLength = System.Configuration.ConfigurationManager.AppSettings["MaxJsonLength"];
            int maxJsonLengthInt = 0;
            if(Int32.TryParse(maxJsonLength, out maxJsonLengthInt))
            {
                jsSerializer.MaxJsonLength = maxJsonLengthInt;
            }


            // ResourceConverter is registered so that the serializer uses it for this resource.
            jsSerializer.RegisterConverters(new JavaScriptConverter[]
            {
                new ResourceConverter()
            });
            return jsSerializer.Serialize(this);
        }

        /// <summary>
        /// Create a <see cref="ServerCommandCollection"/>.
        /// </summary>
        /// <param name="name">ServerCommandCollection name.</param>
        ///
        /// <returns>The ServerCommandCollection.</returns>
        public ServerCommandCollection CreateServerCommandCollection(string name)
        {
            return new ServerCommandCollection(name);
        }

        /// <summary>
        /// Execute a <see cref="ServerCommandCollection"/>.
        /// </summary>
        /// <param name="commands">Executes the ServerCommandCollection.</param>
        ///
        /// <returns>The executed ServerCommandCollection.</returns>
        public ServerCommandCollection ExecuteServerCommands(ServerCommandCollection commands)
        {
            ServerCommandCollection result;
            // RunAs is overwritten on the caller's collection, and the server call runs under this
            // instance's lock, so calls through one resource are serialized.
            lock (this)
            {
                commands.RunAs = this.mUsername;
                result = this.mCustomerServer.ExecuteServerCommands(commands);
            }

            // Failures are checked after the lock is released, so a throwing result does not hold
            // up other callers of this instance.
            result.CheckAndThrow();

            return result;
        }

        /// <summary>
        /// Execute a single <see cref="ServerBase"/> call.
        /// </summary>
        /// <param name="call">The call to execute.</param>
        ///
        /// <returns>The executed call.</returns>
        public ServerBase ExecuteServerCall(ServerBase call)
        {
            // Wraps the single call in a collection named after it plus "Transaction"; for a call
            // named Load, the collection is LoadTransaction.
            ServerCommandCollection transaction = new ServerCommandCollection(call.Name + "Transaction");
            transaction.ServerCalls.Add(call);
            ServerCommandCollection result;
            lock (this)
            {
                transaction.RunAs = this.mUsername;
                result = this.mCustomerServer.ExecuteServerCommands(transaction);
            }

            result.CheckAndThrow();

            // The first call of the executed result is returned, since the collection held only
            // this one.
            return result.ServerCalls[0];
        }

        /// <summary>
        /// Gets the fts file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="ticket">The ticket.</param>
        /// <returns>Stream.</returns>
        protected Stream GetFtsFile(string fileName, string ticket)
        {
            return mCustomerServer.GetFtsFile(fileName, ticket);
        }

        /// <summary>
        /// Puts the fts file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="data">The data.</param>
        /// <param name="ticket">The ticket.</param>
        protected void PutFtsFile(string fileName, Stream data, string ticket)
        {
            mCustomerServer.PutFtsFile(fileName, data, ticket);
        }

        /// <summary>
        /// Get the resource's primary keys.
        /// </summary>
        ///
        /// <returns>All found primary keys.</returns>
        protected IEnumerable<Pair<PropertyInfo, FieldAttribute>> GetPrimaryKeys()
        {
            // Returns a new list, so callers can change it without touching the shared per-type
            // cache. Key and ParentKey fields both count as primary keys.
            List<Pair<PropertyInfo, FieldAttribute>> keys = new List<Pair<PropertyInfo, FieldAttribute>>();
            foreach (var field in metaData.reflectedFieldCache)
            {
                if (field.Second.Key || field.Second.ParentKey)
                {
                    keys.Add(field);
                }
            }
            return keys;
        }

        /// <summary>
        /// Get the resource's attributes.
        /// </summary>
        ///
        /// <param name="includePrimaryKeys">If true, include primary keys.</param>
        ///
        /// <returns>All found attributes.</returns>
        protected IEnumerable<Pair<PropertyInfo, FieldAttribute>> GetAttributes(bool includePrimaryKeys)
        {
            // With includePrimaryKeys false this is the complement of GetPrimaryKeys. Unlike
            // ToAttributeString, it does not consult IgnoreInAttr.
            List<Pair<PropertyInfo, FieldAttribute>> attributes = new List<Pair<PropertyInfo, FieldAttribute>>();
            foreach (var field in metaData.reflectedFieldCache)
            {
                if (includePrimaryKeys || (!field.Second.Key && !field.Second.ParentKey))
                {
                    attributes.Add(field);
                }
            }
            return attributes;
        }

        /// <summary>
        /// Get the resource's parameters.
        /// </summary>
        ///
        /// <returns>All found parameters.</returns>
        protected IEnumerable<Pair<PropertyInfo, ParameterAttribute>> GetParameters()
        {
            // Copies the cached pairs into a new list, so the shared per-type cache is never
            // handed out.
            List<Pair<PropertyInfo, ParameterAttribute>> parameters = new List<Pair<PropertyInfo, ParameterAttribute>>();
            foreach (var field in metaData.reflectedParameterCache)
            {
                parameters.Add(field);
            }
            return parameters;
        }

        /// <summary>
        /// GET method.
        /// To Override.
        /// </summary>
        /// <param name="pageSize">pageSize.</param>
        /// <param name="page">page.</param>
        /// <returns>ResourceList.</returns>
        public virtual ResourceList Get(int pageSize, int page)
        {
            // Runs one main select without parent binding, plus one child select per child list
            // bound to the parent row, all in a single command collection.
            ServerCommandCollection transaction = CreateServerCommandCollection("ResourceSelectTransaction");

            ServerSelect serverSelect = CreateServerSelect(pageSize, page, false);
            foreach (var field in metaData.childResourceCache)
            {
                var resourceType = GetListGenericType(field.First);  //Gets the type  
                // A blank instance of the child type supplies the child select. Filling it with an
                // empty dictionary names no parameters, so only parent keys and non-null property
                // values become conditions.
                Resource tmpRes = (Resource)Activator.CreateInstance(resourceType);
                tmpRes.Fill(new Dictionary<string, object>());
                // Child selects fetch up to 10000 rows from page 0. Each is named after its child
                // type so that ToResourceList finds the nested result under that column name.
                var backup = tmpRes.CreateServerSelect(10000, 0, true);
                backup.Name = resourceType.Name;
                serverSelect.ChildSelects.Add(backup);
            }

            transaction.AddServerCall(serverSelect);
            // The main select is looked up by its fixed name ResourceSelect. If that entry is not
            // a ServerSelect, null is returned instead of a list.
            ServerSelect resource = ExecuteServerCommands(transaction)["ResourceSelect"] as ServerSelect;
            if (resource == null)
            {
                return null;
            }
            return ToResourceList(resource);
        }

        /// <summary>
        /// PUT method.
        /// To Override.
        /// </summary>
        /// <returns>Resource.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public virtual ResourceList Put()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// DELETE method.
        /// To Override.
        /// </summary>
        /// <returns>Resource.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public virtual ResourceList Delete()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// BinaryGET method.
        /// To Override.
        /// </summary>
        /// <returns>Resource.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public virtual Stream BinaryGet()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// BinaryPUT method.
        /// To Override.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>Resource.</returns>
        /// <exception cref="System.NotImplementedException"></exception>
        public virtual Stream BinaryPut(Stream stream)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Create a new resource
        /// </summary>
        /// <param name="packageName">Pacakge name</param>
        /// <param name="info">Is an output variable</param>
        /// <param name="objId">Is an output variable</param>
        /// <param name="objVersion">Is an output variable</param>
        /// <param name="attributeString">if not null uses this instead of using this.ToAttribute string.</param>
        protected void DoNew(string packageName, out string info, out string objId, out string objVersion, ref string attributeString)
        {
            ServerCommandCollection transaction = CreateServerCommandCollection("PutNew");

            info = "";
            objId = "";
            objVersion = "";
            // The prepare call runs New__ in PREPARE mode with an empty ATTR argument; the concat
            // select reads that call's ATTR output by reference.
            ServerMethod prepare = new ServerMethod("prepareNew");
            string newMethodName = packageName + ".New__";
            prepare.SetMethodCall(newMethodName, info, objId, objVersion, new StorageNamedLiteral(ATTR, ""), "PREPARE");
            // A caller-supplied attribute string replaces this resource's own attribute string,
            // which otherwise includes keys.
            string myAttributeString = attributeString != null ? attributeString : this.ToAttributeString();
            ServerSelect concatSelect = new ServerSelect("concatSelect");
            // Joins the prepared attributes and this resource's attributes into one value on the
            // server. The three calls are added in order because the concat select reads the
            // prepare call and doNew reads the concat select.
            concatSelect.Statement = "select concat(:preparedAttribute, :myAttribute) as concat_attr from dual";
            concatSelect.PageSize = 10;
            concatSelect.Page = 0;
            concatSelect.InternalAddBindVariable(new StorageParameterReference("preparedAttribute", prepare.Name, ATTR));
            concatSelect.InternalAddBindVariable(new StorageNamedLiteral("myAttribute", myAttributeString));

            ServerMethod doNew = new ServerMethod("doNew");
            // The ATTR argument comes from row 0, column 0 of the concat select's result, which is
            // the concat_attr value.
            doNew.SetMethodCall(newMethodName, new StorageNamedLiteral(Resource.INFO, info), new StorageNamedLiteral(Resource.OBJID, objId), new StorageNamedLiteral(Resource.OBJVERSION, objVersion), new StorageResultSetReference(Resource.ATTR, concatSelect.Name, 0, 0), "DO");

            transaction.AddServerCall(prepare);
            transaction.AddServerCall(concatSelect);
            transaction.AddServerCall(doNew);

            // Outputs are read back by position: 0 info, 1 objId, 2 objVersion and 3 the attribute
            // string, which overwrites the ref argument.
            doNew = ExecuteServerCommands(transaction)[doNew.Name] as ServerMethod;
            doNew.GetParameter(0, out info);
            doNew.GetParameter(1, out objId);
            doNew.GetParameter(2, out objVersion);
            doNew.GetParameter(3, out attributeString);
        }

        /// <summary>
        /// Modify an existing resource
        /// </summary>
        /// <param name="packageName">Pacakge name</param>
        /// <param name="info">Is an output variable</param>
        /// <param name="objId">The objId of the resource.</param>
        /// <param name="objVersion">Is an output variable</param>
        /// <param name="attributeString">if not null uses this instead of using this.ToAttribute string.</param>
        protected void DoModify(string packageName, out string info, string objId, ref string objVersion, ref string attributeString)
        {
            ServerCommandCollection transaction = CreateServerCommandCollection("putModify");

            string methodName = packageName + ".Modify__";
            info = "";
            // Without a caller string, key fields are left out of the attributes; the row is named
            // by objId and objVersion instead.
            if (attributeString == null)
            {
                attributeString = this.ToAttributeString(false);
            }

            ServerMethod doModify = new ServerMethod("doModify");
            doModify.SetMethodCall(methodName, new StorageNamedLiteral(INFO, info), new StorageNamedLiteral(OBJID, objId), new StorageNamedLiteral(OBJVERSION, objVersion), new StorageNamedLiteral(ATTR, attributeString), "DO");

            transaction.AddServerCall(doModify);
            doModify = ExecuteServerCommands(transaction)[doModify.Name] as ServerMethod;
            // Position 1, objId, is not read back; info, objVersion and the attribute string take
            // the server's values.
            doModify.GetParameter(0, out info);
            doModify.GetParameter(2, out objVersion);
            doModify.GetParameter(3, out attributeString);
        }

        /// <summary>
        /// Remove an existing resource
        /// Throws an ArgumentException if ObjId or/and ObjVersion isn't set.
        /// </summary>
        /// <param name="packageName">Pacakge name</param>
        /// <param name="objId">The objId of the resource.</param>
        /// <param name="objVersion">The objVersion of the resource.</param>
        /// <returns>Info</returns>
        protected string DoRemove(string packageName, string objId, string objVersion)
        {
            // Checked before any server call, so a missing id or version throws ArgumentException
            // without contacting the server.
            if (string.IsNullOrEmpty(objId) || string.IsNullOrEmpty(objVersion))
            {
                throw new ArgumentException("Both ObjId and ObjVersion need to be set to call DELETE on a resource.");
            }

            ServerCommandCollection transaction = CreateServerCommandCollection("deleteTransaction");
            string methodName = packageName + ".Remove__";

            string info = "";
            ServerMethod doRemove = new ServerMethod("doRemove");
            doRemove.SetMethodCall(methodName, new StorageNamedLiteral(INFO, info), new StorageNamedLiteral(OBJID, objId), new StorageNamedLiteral(OBJVERSION, objVersion), "DO");
            transaction.AddServerCall(doRemove);

            doRemove = ExecuteServerCommands(transaction)[doRemove.Name] as ServerMethod;
            doRemove.GetParameter(0, out info);
            return info;
        }

        /// <summary>
        /// Creates the server transaction.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>ServerTransaction.</returns>
        [Obsolete("CreateServerTransaction is deprecated, please use CreateServerCommandCollection instead.")]
        public ServerTransaction CreateServerTransaction(string name)
        {
            return new ServerTransaction(name);
        }

        /// <summary>
        /// Executes the transaction.
        /// </summary>
        /// <param name="trans">The trans.</param>
        /// <returns>ServerTransaction.</returns>
        [Obsolete("ExecuteTransaction is deprecated, please use ExecuteServerCommands instead.")]
        public ServerTransaction ExecuteTransaction(ServerTransaction trans)
        {
            // Sends the given transaction through ExecuteServerCommands, which also sets its
            // RunAs, then copies the executed calls into a new ServerTransaction with the same
            // name.
            ServerTransaction result = new ServerTransaction(trans.Name);
            ServerCommandCollection internalResult = ExecuteServerCommands(trans);
            result.ServerCalls.AddRange(internalResult.ServerCalls);
            return result;
        }




        /// <summary>
        /// Holds the per-type reflection results built by CreateFieldCache and shared by all
        /// instances of that type; a null reflectedFieldCache marks an entry not built yet.
        /// </summary>
        public class MetaData
        {
            public List<Pair<PropertyInfo, FieldAttribute>> reflectedFieldCache;
            public List<Pair<PropertyInfo, ParameterAttribute>> reflectedParameterCache;
            public List<string> serializableProperties;
            public ViewAttribute viewAttribute;
            public PlsqlBlockAttribute plsqlBlockAttribute;
            public EntityAttribute entityAttribute;
            /// <summary>
            /// Keyed by StateEventMethod; each event's handler and package names are already
            /// defaulted from the entity attribute.
            /// </summary>
            public Dictionary<string, StateEventAttribute> stateEvents;
            /// <summary>
            /// Holds only List&lt;T&gt; properties whose element type derives from Resource; their
            /// attributes have IsListField set.
            /// </summary>
            public List<Pair<PropertyInfo, FieldAttribute>> childResourceCache;


        }
   }
#pragma warning restore CS0659
}
