/*
 * Declares the application parameter entity that is read from the server, together with the
 * parameters the app defines. Each parameter has a description, value type, category, default and
 * allowed domain. The class only maps the parameter columns and adds no behavior to
 * DynamicEntityResource.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.AppBase
{
   [EntityAttribute("MobileApplicationParam", "MOBILE_APPLICATION_PARAM", "ManageDeviceApp", PackageName = "MOBILE_APPLICATION_PARAM_API", DeliveryMethod = EntityAttribute.DeliveryType.OnlineSynchronous, DefaultSchedule = "DAILY AT 23:00", SystemEntity = true)]

   [AppParameterAttribute(Name = "GPS_LOCATION_INTERVAL_MIN", Description = "Identifies the number of minutes before the GPS location is automatically recorded", ValueType = ParamValueType.Number, Category = "App", DefaultValue = "15", Domain = "5^10^15^30^60", DomainDescription = "5 minutes^10 minutes^15 minutes^30 minutes^60 minutes")]
   [AppParameterAttribute(Name = "DATA_CHUNK_SIZE", Description = "Maximum data chunk size before data is split", ValueType = ParamValueType.Number, Category = "App", DefaultValue = "100", Domain = "-1^100^", DomainDescription = "Data Not Chunked^Default Chunk Size (Kb)^Custom Chunk Size (Kb)^")]
   [AppParameterAttribute(Name = "ALLOW_ADMIN_EDITS_IN_MOBILE", Description = "Determines whether the user can edit settings on the Admin screen of WELTADOR Touch App", ValueType = ParamValueType.Text, Category = "App", DefaultValue = "Y", Domain = "Y^N^", DomainDescription = "Yes^No^")]
   [AppParameterAttribute(Name = "DEFAULT_SYNC_INTERVAL", Description = "Identifies the interval before the next synchronization with WELTADOR Server.", ValueType = ParamValueType.Number, Category = "App", DefaultValue = "60", Domain = "5^15^30^60^120^300^600^1800^3600", DomainDescription = "5 seconds^15 seconds^30 seconds^1 minute^2 minutes^5 minutes^10 minutes^30 minutes^1 Hour")]

    public abstract class MobileApplicationParam : DynamicEntityResource
    {

        // The only key, so it forms the %OBJID surrogate when OBJ_ID is empty and stays non-dirty
        // on updates. These auto-properties do not call MarkAsModified, so ToFndDataRow leaves
        // them out of save rows.
        [FieldAttribute("PARAMETER", Key = true)]
        public string parameter { get; set; }

        [FieldAttribute("PARAMETER_DESC")]
        public string parameter_desc { get; set; }

        [FieldAttribute("VALUE")]
        public string value { get; set; }

        [FieldAttribute("VALUE_TYPE")]
        public string value_type { get; set; }

        [FieldAttribute("DOMAIN")]
        public string domain { get; set; }

        [FieldAttribute("DOMAIN_DESC")]
        public string domain_desc { get; set; }

        [FieldAttribute("CATEGORY")]
        public string category { get; set; }
    }
}
