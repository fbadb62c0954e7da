/*
 * Gives mobile message resources a common base in which each message becomes a single server call,
 * plus static helpers that build operation strings and app identity. A message carries a device id
 * and a message id. Get builds its call through the abstract CreateServerCall and runs it, while
 * InMessage instead collects these calls and runs them in id order. CreateAttributeFromValue maps
 * CLR values to typed Fnd attributes for request rows. DynamicPlsqlBlockResource builds its call
 * from a PlsqlBlockAttribute on the subclass and from each declared parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Weltador.Cloud.ObjectModel;
using Weltador.Fnd.Data;
using System.Reflection;
using System.Configuration;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;

namespace Weltador.Cloud.AppBase
{
    public abstract class MobileMessageBase : ObjectModel.Resource, IInMessageHelper
    {
        /// <summary>
        /// Used as the ordering key in InMessage and, when positive, as part of the activity name
        /// in DynamicEntityResource.
        /// </summary>
        public long __message_id { get; set; }
        public string __device_id { get; set; }
        public MobileMessageBase()
        {
        }

        /// <summary>
        /// Copies the device id, message id and client info, so a resource created from another one
        /// builds calls with the same device context and operation parameters.
        /// </summary>
        public MobileMessageBase(MobileMessageBase contextFromResource)
           : base(contextFromResource)
        {
            __device_id = contextFromResource.__device_id;
            __message_id = contextFromResource.__message_id;
            this.ClientInfo = contextFromResource.ClientInfo;
        }

        public long GetMessageId()
        {
            return __message_id;
        }
        public void SetDeviceId(string deviceId)
        {
            __device_id = deviceId;
        }

        /// <summary>
        /// Runs the call on its own, ignores the response and returns an empty list.
        /// </summary>
        public override ObjectModel.ResourceList Get(int pageSize, int page)
        {
            ExecuteServerCall(CreateServerCall());
            return new ResourceList();
        }

        public abstract ServerBase CreateServerCall();

        /// <summary>
        /// Builds an operation string in query form. Handler "H", method "Save", device "D1",
        /// transaction "7", app "App" and version "1.3" give
        /// "ExecuteDynamicOperation?X-MOB-DEVICE=D1&amp;X-MOB-APP-NAME=App&amp;X-MOB-APP-VERSION=1.3&amp;X-MOB-MSGID=7&amp;X-MOB-ACTIVITY=H&amp;X-MOB-METHOD=Save".
        /// With a null handler and a null transaction the result is
        /// "Save?X-MOB-DEVICE=D1&amp;X-MOB-APP-NAME=App&amp;X-MOB-APP-VERSION=1.3".
        /// </summary>
        public static String AttachOperationalParams(Resource resource, String device, String handler, String method, String transactionId)
        {
            StringBuilder operation = new StringBuilder();
            // An empty handler still selects ExecuteDynamicOperation, but the later check then
            // adds no activity or method.
            operation.Append(handler != null ? "ExecuteDynamicOperation" : method);
            operation.Append("?X-MOB-DEVICE"); operation.Append("="); operation.Append(device);
            operation.Append("&X-MOB-APP-NAME"); operation.Append("="); operation.Append(GetAppName(resource));
            operation.Append("&X-MOB-APP-VERSION"); operation.Append("="); operation.Append(GetAppVersion(resource));
            if (transactionId != null)
            {
                operation.Append("&X-MOB-MSGID"); operation.Append("="); operation.Append(transactionId);
            }
            if (!String.IsNullOrEmpty(handler))
            {
                operation.Append("&X-MOB-ACTIVITY"); operation.Append("="); operation.Append(handler);
                operation.Append("&X-MOB-METHOD"); operation.Append("="); operation.Append(method);
            }

            return operation.ToString();
        }

        public static String GetAppName(Resource resource)
        {
            // The prefix is added only when both settings exist and AutoDeployMetaDataForApp
            // exactly equals the client app name. Prefix "Dev" with name "Field" gives "DevField";
            // otherwise the client name is returned unchanged.
            String deployedAppPrefix = ConfigurationManager.AppSettings["DeployedAppPrefix"];
            String autoDeployAppName = ConfigurationManager.AppSettings["AutoDeployMetaDataForApp"];
            String propAppName = resource.ClientInfo.AppName;
            if (autoDeployAppName != null && deployedAppPrefix != null && autoDeployAppName.Equals(propAppName))
            {
                propAppName = deployedAppPrefix + propAppName;
            }
            return propAppName;
        }

        public static String GetAppVersion(Resource resource)
        {
            // Only major and minor are used, so 3 and 1 give "3.1". Without an App this throws,
            // which also stops any caller that is building an operation string.
            if (resource.App != null)
            {
                return String.Format("{0}.{1}", resource.App.Major, resource.App.Minor);
            }
            throw new CloudAppException(CloudAppException.ErrorType.NullResource,
               String.Format("Cannot access app version"));
        }

        protected FndAttribute CreateAttributeFromProperty(PropertyInfo property)
        {
            return CreateAttributeFromValue(property.GetValue(this, null));
        }
        protected FndAttribute CreateAttributeFromValue(object value)
        {
            FndAttribute filter;
            // Null becomes a text attribute flagged IsNull, whatever the property's declared type.
            if (value == null)
            {
                filter = new FndTextAttribute();
                filter.IsNull = true;
            }
            else if (value is String)
            {
                filter = new FndTextAttribute((String)value);
            }
            else if (value.GetType() == typeof(String))
            {
                filter = new FndTextAttribute((String)value);
            }
            else if (value.GetType() == typeof(Double))
            {
                filter = new FndNumberAttribute((Double)value);
            }
            else if (value.GetType() == typeof(Double?))
            {
                filter = new FndNumberAttribute(((Double?)value).Value);
            }
            else if (value.GetType() == typeof(double))
            {
                filter = new FndNumberAttribute((double)value);
            }
            else if (value.GetType() == typeof(Int32))
            {
                // Int32 and Int64 values both become integer attributes, and both DateTime checks
                // lead to timestamps.
                filter = new FndIntegerAttribute((Int32)value);
            }
            else if (value.GetType() == typeof(Int64))
            {
                filter = new FndIntegerAttribute((Int64)value);
            }
            else if (value.GetType() == typeof(Int64?))
            {
                filter = new FndIntegerAttribute(((Int64?)value).Value);
            }
            else if (value.GetType() == typeof(long))
            {
                filter = new FndIntegerAttribute((long)value);
            }
            else if (value.GetType() == typeof(System.DateTime))
            {
                filter = new FndTimeStampAttribute((System.DateTime)value);
            }
            else if (value.GetType() == typeof(System.DateTime?))
            {
                filter = new FndTimeStampAttribute(((DateTime?)value).Value);
            }
            else if (value is byte[])
            {
                filter = new FndBinaryAttribute((byte[])value);
            }
            else if (value.GetType() == typeof(bool))
            {
                filter = new FndBoolAttribute((bool)value);
            }
            else if (value.GetType() == typeof(bool?))
            {
                filter = new FndBoolAttribute(((Boolean?)value).Value);
            }
            else if (value.GetType() == typeof(bool))
            {
                filter = new FndBoolAttribute((bool)value);
            }
            else if (value.GetType() == typeof(bool?))
            {
                filter = new FndBoolAttribute(((Boolean?)value).Value);
            }
            else
            {
                // Any other type, such as decimal, float or a single byte, throws here, so
                // property types and dynamic-field types must stay within the cases above.
                throw new CloudResourceException(CloudResourceException.ErrorType.DataConstraintException,
                    String.Format("Unhandled datatype {0}", (value.GetType().ToString())));
            }
            return filter;
        }
    }
    public abstract class DynamicPlsqlBlockResource : MobileMessageBase
    {
        public DynamicPlsqlBlockResource()
        {
        }

        public DynamicPlsqlBlockResource(MobileMessageBase contextFromResource)
           : base(contextFromResource)
        {
        }

        public override ServerBase CreateServerCall()
        {
            // Attributes are looked up with inheritance, so a PlsqlBlockAttribute on a base class
            // also counts; only the first one returned is used.
            PlsqlBlockAttribute[] attributes = (PlsqlBlockAttribute[])GetType().GetCustomAttributes(typeof(PlsqlBlockAttribute), true);
            if (attributes.Length > 0)
            {
                PlsqlBlockAttribute plsqlBlock = (PlsqlBlockAttribute)attributes.First();
                String handlerName = plsqlBlock.HandlerName;
                String methodName = plsqlBlock.MethodName;

                // This check comes after the attribute lookup, so a missing attribute is reported
                // before a missing device id.
                if (__device_id == null)
                {
                    throw new CloudAppException(CloudAppException.ErrorType.InvalidParameter, "__device_id cannot be null!");
                }
                String operation = MobileMessageBase.AttachOperationalParams(this, __device_id.ToString(), handlerName, methodName, __message_id.ToString());
                ServerActivity activity = new ServerActivity(handlerName);
                activity.Interface = "GenericMobileActivity";
                activity.Operation = operation;
                FndDataRow requestBody = new FndDataRow();
                List<Pair<PropertyInfo, ParameterAttribute>> parameterList = GetParameters().ToList();
                // Unlike entity rows, every declared parameter is sent and marked dirty whether or
                // not it was assigned; a null value goes as a null text attribute.
                foreach (Pair<PropertyInfo, ParameterAttribute> parameter in parameterList)
                {
                    String paramName = parameter.Second.ParameterName;
                    FndAttribute filter = CreateAttributeFromProperty(parameter.First);
                    filter = requestBody.Add(paramName, filter);
                    filter.SetDirty();
                }
                // The row itself is sent as Unchanged, while each parameter inside it keeps its
                // dirty flag.
                requestBody.RowState = FndDataRowState.Unchanged;
                activity.RequestBody = requestBody;
                return activity;
            }
            else
            {
                throw new CloudAppException(CloudAppException.ErrorType.NullResource,
                     "Cannot find plsql block meta information!");
            }
        }
    }
}
