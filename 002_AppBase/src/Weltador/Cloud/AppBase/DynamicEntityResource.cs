/*
 * Turns an entity resource into a single GenericMobileActivity server call for a handler method or
 * for an insert, update or delete. CreateServerCall picks the row state and whether key columns
 * are dirty. ToFndDataRow builds the row from the identity columns, a %OBJID fallback, the dynamic
 * fields and each property whose column MarkAsModified recorded. Subclasses must call
 * MarkAsModified from their setters, because the modified-column set decides which properties
 * reach the server, and that set only grows for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Cloud.Base;
using Weltador.Fnd.Data;
using System.Reflection;
using Weltador.Cloud.ObjectModel.Exceptions;

namespace Weltador.Cloud.AppBase
{
    public abstract class DynamicEntityResource : MobileMessageBase
    {
        /// <summary>
        /// Holds column names, not property names, so the names passed to MarkAsModified must match
        /// the FieldAttribute column names for ToFndDataRow to pick them up.
        /// </summary>
        HashSet<string> mModifiedFields = new HashSet<string>();
        public string __handler_method { get; set; }
        public string __crud_operation { get; set; }
        [FieldAttribute("OBJ_ID", SqlExpression = "OBJID", IgnoreInServerCalls = true)]
        public string obj_id { get; set; }
        [FieldAttribute("OBJ_VERSION", SqlExpression = "OBJVERSION", IgnoreInServerCalls = true)]
        public string obj_version { get; set; }
        [FieldAttribute("OBJKEY", SqlExpression = "OBJKEY", IgnoreInServerCalls = true)]
        public string objkey { get; set; }
        protected DynamicEntityResource()
        {
        }

        public override ServerBase CreateServerCall()
        {
            string entityName = metaData.entityAttribute.HandlerName;
            // This default method name is used for CRUD operations; the handler branch replaces it
            // with __handler_method.
            string method = "Save" + this.GetType().Name;
            if (__device_id == null)
            {
                throw new CloudAppException(CloudAppException.ErrorType.InvalidParameter, "__device_id cannot be null!");
            }

            // Because a handler name is passed, the operation starts with ExecuteDynamicOperation
            // and carries X-MOB-ACTIVITY and X-MOB-METHOD.
            String operation = MobileMessageBase.AttachOperationalParams(this, __device_id.ToString(), entityName, method, __message_id.ToString());
            // A positive message id goes into the activity name: handler "Loc" with id 42 gives
            // "Loc_MsgId_42", while id 0 leaves plain "Loc".
            ServerActivity activity = new ServerActivity((__message_id > 0) ? entityName + "_MsgId_" + __message_id.ToString() : entityName);

            // A handler method takes precedence over __crud_operation; its row goes as Modified
            // with key columns not dirty, the same as an update.
            if (!String.IsNullOrEmpty(__handler_method))
            {
                activity.Interface = "GenericMobileActivity";
                operation = MobileMessageBase.AttachOperationalParams(this, __device_id.ToString(), entityName, __handler_method, __message_id.ToString());
                activity.Operation = operation;
                FndDataRow requestBody = ToFndDataRow(false);
                requestBody.RowState = FndDataRowState.Modified;
                activity.RequestBody = requestBody;

            }
            else if ("insert".Equals(__crud_operation))
            {
                // The comparisons are case-sensitive, so "Insert" falls through to the exception.
                // A new row marks every modified column dirty, key columns included.
                activity.Interface = "GenericMobileActivity";
                activity.Operation = operation;
                FndDataRow requestBody = ToFndDataRow(true);
                requestBody.RowState = FndDataRowState.New;
                activity.RequestBody = requestBody;

            }
            else if ("update".Equals(__crud_operation))
            {
                activity.Interface = "GenericMobileActivity";
                activity.Operation = operation;

                // Update keeps Key and ParentKey columns in the row but not dirty, so they
                // identify the row rather than change it.
                FndDataRow requestBody = ToFndDataRow(false);
                requestBody.RowState = FndDataRowState.Modified;
                activity.RequestBody = requestBody;

            }
            else if ("delete".Equals(__crud_operation))
            {
                activity.Interface = "GenericMobileActivity";
                activity.Operation = operation;

                // Delete also passes true, so key columns are flagged dirty and identify the row
                // being removed.
                FndDataRow requestBody = ToFndDataRow(true);
                requestBody.RowState = FndDataRowState.Removed;
                activity.RequestBody = requestBody;
            }
            else
            {
                throw new CloudResourceException(CloudResourceException.ErrorType.DataConstraintException, "Crud Operation or Handler Method must be specified in the request");
            }

            return activity;
        }

        protected void MarkAsModified(string name)
        {
            mModifiedFields.Add(name);
        }

        protected FndDataRow CreateBasicRequestRow()
        {
            string entityName = this.GetType().Name;
            FndDataRow requestBody = new FndDataRow();
            requestBody.Add("OBJ_ID", new FndTextAttribute(obj_id));
            requestBody.Add("OBJ_VERSION", new FndTextAttribute(obj_version));
            // With no server object id, a surrogate id is built from the type name and the primary
            // key values joined by '^'. Type MobileApplicationParam with key
            // "DEFAULT_SYNC_INTERVAL" gives "MobileApplicationParam^DEFAULT_SYNC_INTERVAL". A type
            // with no keys adds no %OBJID.
            if (String.IsNullOrEmpty(obj_id))
            {
                string pkey = "";
                foreach (Pair<PropertyInfo, FieldAttribute> key in GetPrimaryKeys())
                {
                    pkey += "^" + key.First.GetValue(this, null);
                }

                if (!String.IsNullOrEmpty(pkey))
                {
                    requestBody.Add("%OBJID", new FndTextAttribute(entityName + pkey));
                }
            }
            // Dynamic fields are added to every row whether or not they are in the modified set.
            AddCustomFields(requestBody, (Dictionary<string, object>)DynamicFields);
            return requestBody;
        }

        protected FndDataRow ToFndDataRow(Boolean newRow)
        {
            FndDataRow requestBody = CreateBasicRequestRow();
            Pair<PropertyInfo, FieldAttribute>[] fields = GetAttributes(true).ToArray();

            foreach (Pair<PropertyInfo, FieldAttribute> fieldPair in fields)
            {
                String columnName = fieldPair.Second.ColumnName;
                // A property reaches the row only if MarkAsModified recorded its column and it is
                // not IgnoreInServerCalls. OBJ_ID, OBJ_VERSION and OBJKEY therefore arrive only
                // through the basic row.
                if (!fieldPair.Second.IgnoreInServerCalls && mModifiedFields.Contains(columnName))
                {
                    FndAttribute filter = CreateAttributeFromProperty(fieldPair.First);
                    filter = requestBody.Add(columnName, filter);
                    filter.Existent = true;
                    if (newRow || (!fieldPair.Second.Key && !fieldPair.Second.ParentKey))
                    {
                        filter.SetDirty();
                    }
                }
            }

            return requestBody;
        }

        protected void AddCustomFields(FndDataRow row, Dictionary<string, object> DynamicFields)
        {
            foreach (KeyValuePair<string, object> customField in DynamicFields)
            {
                // Keys are upper-cased, so "note" is sent as NOTE. A value whose type
                // CreateAttributeFromValue does not map makes this throw.
                string paramName = customField.Key.ToUpper();
                FndAttribute filter = CreateAttributeFromValue(customField.Value);
                row.Add(paramName, filter);
                filter.Existent = true;
                filter.SetDirty();
            }
        }
    }
}
