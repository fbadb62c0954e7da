/*
 * Declares a read-only virtual entity with no view or package behind it; it maps only an activity
 * name and a flag that tells whether that activity is granted.
 */
using System;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;

namespace Weltador.Cloud.AppBase
{
   [EntityAttribute("MobileClientSecurity", "" /* This is a virtual entity. */, "ManageDeviceApp", PackageName = "" /* This is a virtual entity. */, WriteEnabled = false, DeliveryMethod = EntityAttribute.DeliveryType.OnlineSynchronous, DefaultSchedule = "EVERY 01:00", SystemEntity = true )]
   public abstract class MobileClientSecurity : DynamicEntityResource
   {

    [FieldAttribute("ACTIVITY")] 
    public string activity { get; set; } 

    [FieldAttribute("GRANTED")] 
    public Boolean granted { get; set; } 

   } 
}
