/*
 * Builds, through reflection over a loaded app's assembly, one nested FndDataRow that describes an
 * app version. The row covers entities with their attributes and dependencies, sync rules, methods
 * with parameters and references, and app parameters. A second entry point writes an XML
 * localization file. GetMeta drives the metadata: it reads the assembly-level AppVersion and
 * AppSettings attributes, then visits every Resource-derived type and passes the annotation values
 * to the private Add* helpers. Those helpers share a get-or-create pattern: they attach a child
 * table under a named key on first use and append to it afterwards, so rows build up in visit
 * order. An entity row must exist before its dependencies and attributes are hung under it, while
 * WriteLocalizationFileData walks the same types on its own and formats text with ToProperCase and
 * ToPrompt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Weltador.Cloud.Base;
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Fnd.Data;
using Weltador.Cloud.Scripting;
using System.Text;

namespace Weltador.Cloud.AppBase
{
   /// <summary>
   /// Holds only static members and keeps no state between calls, so each GetMeta call builds a new
   /// row tree from scratch.
   /// </summary>
   public class MetaDataExtractUtil
   {
      #region  Private static variables
      /// <summary>
      /// Upper-case column names that IsSystemField treats as system columns; it upper-cases its
      /// input first, so "objid" matches as well. Both the underscore and the plain spellings are
      /// listed.
      /// </summary>
      private static string[] SYSTEM_FIELD_NAME = {"OBJID", "OBJVERSION", "OBJKEY", "OBJ_ID", "OBJ_VERSION"};
      #endregion

      #region Extract Application Meta Data 
      /// <summary>
      /// Method to create meta data for application defined in the App layer
      /// According to app definition by developer
      /// </summary>
      public static FndDataRow GetMeta(AppManagerBase appManager, string appName, string appVersion, string systemId, string prefix, bool createAppEvents)
      {
         // initialize the information to extract
         FndDataRow appVersionInfo = new FndDataRow("MOBILE_APPLICATION_VERSION");
         // retrieve app object
         App app = appManager.GetApp(appName, appVersion);
         // in cases where the App cant be found, throw an exception
         if (app == null)
         {
            // Raised before the configuration is loaded or any row content is built, so a missing
            // app leaves nothing half-filled.
            throw new CloudResourceException(CloudResourceException.ErrorType.NoResource, string.Format("No app  with the name '{0} {1}' could be found", appName, appVersion));
         }
         // Every later reflection step, both assembly attributes and type discovery, reads from
         // this one assembly.
         Assembly appAssembly = app.Assembly;
         // load app configuration
         appManager.LoadAppConfiguration(app, systemId);
         // reset
         string appNameToPublish = null; string appVersionToPublish = null;

         //Find app version
         AppVersionAttribute[] appVersionAttributes = (AppVersionAttribute[])appAssembly.GetCustomAttributes(typeof(AppVersionAttribute), false);

         // if found app version attribute, in the app assembly
         if (appVersionAttributes.Length > 0)
         {
            // Only the first AppVersion attribute is used; any further instances are ignored.
            AppVersionAttribute appVersionAttribute = appVersionAttributes[0];
            // The published name is the prefix followed by the declared name, e.g. prefix "X" and
            // name "Orders" give "XOrders". string.Concat treats a null prefix as empty. This name
            // is later substituted into the SQL texts and used as APP_NAME in every child row.
            appNameToPublish = string.Concat(prefix, appVersionAttribute.Name);
            // Drops the last dot-separated segment, so "10.2.3" becomes "10.2". The declared
            // version must contain at least one dot; otherwise LastIndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            appVersionToPublish = appVersionAttribute.Version.Substring(0, appVersionAttribute.Version.LastIndexOf("."));
            appVersionInfo.Add("APP_NAME", new FndTextAttribute(appNameToPublish));
            appVersionInfo.Add("APP_VERSION", new FndTextAttribute(appVersionToPublish));
            // Unlike APP_VERSION, this keeps the full four-part assembly version.
            appVersionInfo.Add("ASSEMBLY_VERSION", new FndTextAttribute(appAssembly.GetName().Version.ToString()));
            // The description defaults to the published name and is replaced only when the
            // assembly carries an AssemblyDescription attribute.
            string description = appNameToPublish;
            if (Attribute.IsDefined(appAssembly, typeof(AssemblyDescriptionAttribute)))
            {
               AssemblyDescriptionAttribute assemblyDesc = (AssemblyDescriptionAttribute)Attribute.GetCustomAttribute(appAssembly, typeof(AssemblyDescriptionAttribute));
               if (assemblyDesc != null)
               {
                  description = assemblyDesc.Description;
               }
            }
            appVersionInfo.Add("DESCRIPTION", new FndTextAttribute(description));
         }
         else // (if app attribute not found in manifest, throw exception)
         {
            // Without AppVersion nothing can be named, so extraction stops here. Every later step
            // can therefore rely on appNameToPublish being set and on an AppVersion attribute
            // being present.
            throw new CloudAppException(CloudAppException.ErrorType.METHOD_FAILED, "Cannot find app name information in the AssemblyInfo");
         }
         //Find app attribute - AppSettings
         AppSettingsAttribute[] appSettingsAttributes = (AppSettingsAttribute[])appAssembly.GetCustomAttributes(typeof(AppSettingsAttribute), false);

         // When present, only the first AppSettings attribute counts. The caller's createAppEvents
         // flag is honoured only in this branch.
         if (appSettingsAttributes.Length > 0)
         {
            AppSettingsAttribute appSettingsAttribute = appSettingsAttributes[0];
            // The error-handling enum is stored as the text "Server" or "Client", chosen by
            // UseServerSideErrorHandler.
            appVersionInfo.Add("MOBILE_ERROR_HANDLING", new FndEnumAttribute(appSettingsAttribute.UseServerSideErrorHandler ? "Server" : "Client"));
            appVersionInfo.Add("CUSTOM_FIELD_ENABLED", new FndBoolAttribute(appSettingsAttribute.CustomFieldEnabled));
            appVersionInfo.Add("USE_MESSAGING", new FndBoolAttribute(appSettingsAttribute.UseMessaging));
            appVersionInfo.Add("ALLOW_MULTIPLE_DEVICES", new FndBoolAttribute(appSettingsAttribute.AllowMultipleDevices));
            appVersionInfo.Add("GPS_ENABLED", new FndBoolAttribute(appSettingsAttribute.GPSEnabled));
            appVersionInfo.Add("CREATE_APP_EVENTS", new FndBoolAttribute(createAppEvents));
         }
         else
         {
            // Fallbacks when the assembly has no AppSettings: client-side error handling, multiple
            // devices allowed and everything else off. CREATE_APP_EVENTS is false here even if the
            // caller passed true.
            appVersionInfo.Add("MOBILE_ERROR_HANDLING", new FndEnumAttribute("Client"));
            appVersionInfo.Add("CUSTOM_FIELD_ENABLED", new FndBoolAttribute(false));
            appVersionInfo.Add("USE_MESSAGING", new FndBoolAttribute(false));
            appVersionInfo.Add("ALLOW_MULTIPLE_DEVICES", new FndBoolAttribute(true));
            appVersionInfo.Add("GPS_ENABLED", new FndBoolAttribute(false));
            appVersionInfo.Add("CREATE_APP_EVENTS", new FndBoolAttribute(false));
         }

         // These three values are written with the same constants whatever the assembly attributes
         // say.
         appVersionInfo.Add("SESSION_LIFE", new FndDecimalAttribute(-1));
         appVersionInfo.Add("USER_PROFILE_ENABLED", new FndBoolAttribute(true));
         appVersionInfo.Add("USE_DEVICE_AUTH", new FndBoolAttribute(true));

         // process all types 
         foreach (Type entityType in appAssembly.GetTypes())
         {
            //Find all resources  
            if (IsResource(entityType))
            {
               //Create instance of entity
               Resource entityInstance = appManager.InstantiateResource(entityType, app, systemId);
               //Find entity attribute
               EntityAttribute[] entityAttributes = (EntityAttribute[])entityType.GetCustomAttributes(typeof(EntityAttribute), true);
               // Stays null only for a Resource type without an Entity attribute. Such a type
               // skips the whole entity block and is examined only for client features and PL/SQL
               // blocks.
               EntityAttribute entityAttribute = null;
               FndDataRow entityRec;

               // The block below runs once per entity type and adds that entity's rows,
               // dependencies, fields, parameters, Save method, sync rule and state events in that
               // order.
               if (entityAttributes.Length > 0)
               {
                  //Find connection attribute
                  ObjectConnectionProviderAttribute[] connAttributes = (ObjectConnectionProviderAttribute[])entityType.GetCustomAttributes(typeof(ObjectConnectionProviderAttribute), true);
                  // The first Entity attribute wins, and inherited ones count because the lookup
                  // passed inherit as true.
                  entityAttribute = entityAttributes.First();
                  // The entity name is the CLR type name, not the LuName from the attribute. It
                  // keys the dependency, sync rule and method rows and forms the Save method name.
                  string luName = entityType.Name;
                  EntityAttribute.DeliveryType deliveryMethod = entityAttribute.DeliveryMethod;
                  // An IQueryStatement implementation on the instance replaces the attribute's
                  // text; see GetQueryStatement.
                  string queryStatement = GetQueryStatement(entityInstance, entityType, entityAttribute.QueryStatement);
                  // Precedence is the instance's IDefaultWhere first, then FilterOnEntity
                  // producing "ENTITY:<type name>", then the attribute's own text.
                  string defaultWhere = GetDefaultWhere(entityInstance, entityAttribute.DefaultWhere, entityAttribute.FilterOnEntity);
                  bool existConn = connAttributes.Length > 0 ? true : false;
                  // Set when the default where points at another entity, e.g. a FilterOnEntity of
                  // type Order yields "ENTITY:Order". It later selects sync rule ordinal 3.
                  bool linkedDetails = defaultWhere != null && defaultWhere.StartsWith("ENTITY:") ? true : false;
                  string luNameColumn = null;
                  string keyRefColumn = null;

                  if (existConn)
                  {
                     // Only the first ObjectConnectionProvider attribute supplies the LU name and
                     // key reference columns.
                     luNameColumn = connAttributes[0].LuNameColumn;
                     keyRefColumn = connAttributes[0].KeyRefColumn;
                  }

                  // add entity information
                  entityRec = AddMobileEntity(appVersionInfo, appNameToPublish, appVersionToPublish, luName, entityAttribute.LuName, entityAttribute.ViewName, entityAttribute.PackageName, entityAttribute.TableName, entityAttribute.OptionalEntity, queryStatement, defaultWhere, entityAttribute.WriteEnabled, entityAttribute.WriteEnabled, entityAttribute.WriteEnabled, GetTransactionGrouping(entityInstance, entityType, entityAttribute.TransactionGrouping), entityAttribute.ObjversionFormat, entityAttribute.SystemEntity, existConn, luNameColumn, keyRefColumn);

                  #region Find entity dependencies
                  EntityDependencyAttribute[] dependencyAttributes = (EntityDependencyAttribute[])entityType.GetCustomAttributes(typeof(EntityDependencyAttribute), true);

                  // Each EntityDependency attribute becomes one dependency row under this entity,
                  // with the object-connection flag off.
                  foreach (EntityDependencyAttribute dependencyAttribute in dependencyAttributes)
                  {
                     AddMobileEntityDependency(entityRec, appNameToPublish, appVersionToPublish, luName, dependencyAttribute.ReferencedEntity, dependencyAttribute.OwnColumns, dependencyAttribute.ReferencedColumns, dependencyAttribute.IsDependentDetail, false);
                  }
                  #endregion
                  // Find Object Connection dependencies
                  ObjectConnectionEnabledAttribute[] lobjConnDependencyAttributes = (ObjectConnectionEnabledAttribute[])entityType.GetCustomAttributes(typeof(ObjectConnectionEnabledAttribute), true);

                  // Each ObjectConnectionEnabled attribute adds a dependent-detail link to its
                  // connection entity. The column texts are fixed and the object-connection flag
                  // is set.
                  foreach (ObjectConnectionEnabledAttribute lobjConnDependencyAttribute in lobjConnDependencyAttributes)
                  {
                     //To create relation between entity and WeltadorObjectConnection always PK and LU_NAME, KEY_REF give as reference
                     AddMobileEntityDependency(entityRec, appNameToPublish, appVersionToPublish, luName, lobjConnDependencyAttribute.ObjectConnectionEntity, "PK", "LU_NAME, KEY_REF", true, true);
                  }
                  #region Find entity attributes
                  // The ordinal advances only for published fields, so ordinals stay consecutive
                  // (1, 2, 3) even when hidden system columns sit between them.
                  int attributesCounter = 1; // Ordinal number
                  // Maps column name to SqlExpression for published fields. Dictionary.Add throws
                  // ArgumentException if two published fields with expressions share a column
                  // name.
                  Dictionary<string, string> fieldValidations = new Dictionary<string, string>();
                  // Only public instance properties are scanned, in whatever order reflection
                  // returns them, and that order sets the ordinals.
                  foreach (PropertyInfo property in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                  {
                     FieldAttribute[] fieldAttributes = (FieldAttribute[])property.GetCustomAttributes(typeof(FieldAttribute), true);
                     // A property with several Field attributes yields one attribute row per
                     // attribute, each with its own ordinal.
                     foreach (FieldAttribute fieldAttribute in fieldAttributes)
                     {
                        bool publishField = true;
                        // OBJ_ID, OBJ_VERSION and OBJKEY start hidden. Every other name, including
                        // OBJID and OBJVERSION without underscores, is published by this check.
                        if (fieldAttribute.ColumnName.Equals("OBJ_ID") || fieldAttribute.ColumnName.Equals("OBJ_VERSION") || fieldAttribute.ColumnName.Equals("OBJKEY"))
                        {
                           publishField = false;
                           // Hidden columns can come back only when the Entity attribute itself
                           // declares a query statement. An instance override through
                           // IQueryStatement does not count here.
                           if (entityAttribute.QueryStatement != null)
                           {
                              // Example: LU_ENTITY with a declared query statement publishes
                              // OBJ_ID and OBJ_VERSION but still hides OBJKEY.
                              if (deliveryMethod == EntityAttribute.DeliveryType.LU_ENTITY)
                              {
                                 if (fieldAttribute.ColumnName.Equals("OBJ_ID") || fieldAttribute.ColumnName.Equals("OBJ_VERSION"))
                                    publishField = true;
                              }
                              else if (deliveryMethod == EntityAttribute.DeliveryType.MODIFIED_DEPENDENCY_PUBLIC_CONN || deliveryMethod == EntityAttribute.DeliveryType.ALL_DEPENDENCY_PUBLIC_CONN)
                              {
                                 // In the two public-connection delivery modes, the published pair
                                 // is OBJKEY and OBJ_VERSION, while OBJ_ID stays hidden. Any other
                                 // delivery method keeps all three hidden.
                                 if (fieldAttribute.ColumnName.Equals("OBJKEY") || fieldAttribute.ColumnName.Equals("OBJ_VERSION"))
                                    publishField = true;
                              }
                           }
                        }
                        if (publishField)
                        {
                           // AppVersion is read again for the translation path. Index 0 exists
                           // because a missing attribute already aborted the method.
                           AddMobileEntityAttribute(appAssembly.GetCustomAttributes(typeof(AppVersionAttribute), false)[0] as AppVersionAttribute, entityType, entityAttribute, entityRec, appNameToPublish, appVersionToPublish, attributesCounter, fieldAttribute, property);
                           if (fieldAttribute.SqlExpression != null)
                           {
                              // Collected for the query rewrite that follows, which applies only
                              // to MobileUserInfo entities.
                              fieldValidations.Add(fieldAttribute.ColumnName, fieldAttribute.SqlExpression);
                           }
                           attributesCounter++;
                        }
                     }
                  }
                  // add default value expression to the query statement 
                  if (fieldValidations.Count > 0 && entityType.BaseType.Name.Equals("MobileUserInfo"))
                  {
                     // Applies only when the direct base class is named MobileUserInfo. This reads
                     // back the stored QUERY_STATEMENT, whose placeholders are already
                     // substituted, and the rewrite needs that text to be non-null.
                     string querySql = ((FndTextAttribute)entityRec["QUERY_STATEMENT"]).GetValue();
                     foreach (KeyValuePair<string, string> pair in fieldValidations)
                     {
                        // Every case-sensitive occurrence of "SELECT" gets the expression inserted
                        // as an aliased column. For example, "SELECT a FROM t" with column X and
                        // expression 1 becomes "SELECT 1 X, a FROM t". Entries processed later end
                        // up in front of earlier ones.
                        querySql = querySql.Replace("SELECT", string.Format("SELECT {0} {1},", pair.Value, pair.Key));
                     }
                     ((FndTextAttribute)entityRec["QUERY_STATEMENT"]).SetValue(querySql);
                  }
                  #endregion

                  #region Find App Parameters
                  // Matches the direct base class name only; a class deriving from
                  // MobileApplicationParam through an intermediate class is not picked up.
                  if (entityType.BaseType.Name.Equals("MobileApplicationParam"))
                  {
                     AppParameterAttribute[] paramAttributes = (AppParameterAttribute[])entityType.GetCustomAttributes(typeof(AppParameterAttribute), true);
                     if (paramAttributes.Length > 0)
                     {
                        foreach (AppParameterAttribute paramAttribute in paramAttributes)
                        {
                           // Each AppParameter attribute becomes one row in the app-level PARAMS
                           // table, with ValueType stored as its ToString text.
                           AddMobileAppParam(appVersionInfo, appNameToPublish, appVersionToPublish, paramAttribute.Name, paramAttribute.Description, paramAttribute.DefaultValue, paramAttribute.Domain, paramAttribute.DomainDescription, paramAttribute.ValueType.ToString(), paramAttribute.Category);
                        }
                     }
                  }
                  #endregion

                  #region Generate Save Method

                  // A Save method is generated only for writable entities that name a package. Its
                  // method name is "Save" plus the type name, e.g. "SaveOrder", and it carries the
                  // entity's pre and post blocks and transaction grouping.
                  if (entityAttribute != null && entityAttribute.WriteEnabled && entityAttribute.PackageName != null)
                  {
                     AddMobileMethod(appVersionInfo, appNameToPublish, appVersionToPublish, entityAttribute.HandlerName, "Save" + luName, "Save", luName, null, null, entityAttribute.PreBlock, entityAttribute.PostBlock, entityAttribute.TransactionGrouping);
                  }

                  #endregion
                  #region Generate Sync Rule
                  // Every delivery method except NOT_AVAILABLE gets exactly one sync rule.
                  if (entityAttribute != null && 
                     entityAttribute.DeliveryMethod != EntityAttribute.DeliveryType.NOT_AVAILABLE)
                  {
                     // The frequency is in minutes. Zero or a negative value leaves
                     // DefaultSchedule as declared, and the frequency is still stored on the rule.
                     int defaultFreq = entityAttribute.mDefaultFrequency;
                     if (defaultFreq > 0)
                     {
                        // convert minutes to HH:mm
                        int hours = defaultFreq / 60;
                        // Example: 90 minutes gives 1 hour and 30 minutes, written as "EVERY
                        // 01:30".
                        int minutes = defaultFreq % 60;
                        // Hours are capped at 23 while the minutes are kept: 1530 minutes is 25 h
                        // 30 min and becomes "EVERY 23:30".
                        if (hours > 23)
                           hours = 23;
                        // The schedule is written back onto the attribute instance itself, not
                        // into a local copy.
                        entityAttribute.DefaultSchedule = string.Format("EVERY {0:D2}:{1:D2}", hours, minutes);
                     }
                     // Falls back to daily at 04:00 when neither a positive frequency nor a
                     // declared schedule produced a value.
                     if(string.IsNullOrEmpty(entityAttribute.DefaultSchedule))
                        entityAttribute.DefaultSchedule = string.Format("DAILY AT 04:00");

                     // The ordinal is 3 for linked details, 2 for an object connection provider
                     // and 1 otherwise. linkedDetails is tested first, so an entity that is both
                     // gets 3. The sync and query method names are empty text, and the rule type
                     // comes from SystemEntity.
                     AddMobileSyncRule(appVersionInfo, appNameToPublish, appVersionToPublish, luName, entityAttribute.HandlerName, "",
                        "", entityAttribute.SystemEntity ? "System" : "Application", entityAttribute.DeliveryMethod.ToString(), GetOwnershipQuery(entityInstance, entityAttribute.OwnershipQuery),
                        defaultFreq, entityAttribute.DefaultSchedule, linkedDetails ? 3 : existConn ? 2 : 1,
                        entityAttribute.PushGuardFunction, entityAttribute.SynchronizationGroup, entityAttribute.PushNotifyOnCreate,
                        entityAttribute.PushNotifyOnModify, entityAttribute.PushNotifyOnRemove, entityAttribute.PushNotifyHook);
                  }
                  #endregion
                  #region Find State Events
                  // Find all state events
                  StateEventAttribute[] stateEvents = (StateEventAttribute[])entityType.GetCustomAttributes(typeof(StateEventAttribute), true);
                  // Each StateEvent attribute becomes a "StateEvent" method named by its
                  // StateEventMethod, which is also stored as the state event text.
                  if (stateEvents.Length > 0)
                  {
                     // Generate method for each state event
                     foreach (StateEventAttribute stateEvent in stateEvents)
                     {

                        // The event's own handler is used when set, otherwise the entity's. Pre
                        // block, post block and grouping always come from the entity.
                        AddMobileMethod(appVersionInfo, appNameToPublish, appVersionToPublish,
                                        stateEvent.HandlerName != null ? stateEvent.HandlerName : entityAttribute.HandlerName, stateEvent.StateEventMethod,
                                        "StateEvent", luName, null,
                                        stateEvent.StateEventMethod,
                                        entityAttribute.PreBlock, entityAttribute.PostBlock,
                                        entityAttribute.TransactionGrouping);
                     }
                  }
                  #endregion
               }

               #region Find client features
               // Find all client features
               ClientFeatureAttribute[] features = (ClientFeatureAttribute[])entityType.GetCustomAttributes(typeof(ClientFeatureAttribute), true);
               // Client features are read from every Resource type, with or without an Entity
               // attribute. Each becomes a "ClientFeature" method whose handler and method name
               // are both the feature name, with all other fields null.
               if (features.Length > 0)
               {
                  // Generate method for each client feature
                  foreach (ClientFeatureAttribute feature in features)
                  {
                     AddMobileMethod(appVersionInfo, appNameToPublish, appVersionToPublish, feature.FeatureName, feature.FeatureName, "ClientFeature", null, null, null, null, null, null);
                  }
               }
               #endregion

               #region  Find Blocks
               // Find all block annotations 
               PlsqlBlockAttribute[] plsqlBlock = (PlsqlBlockAttribute[])entityType.GetCustomAttributes(typeof(PlsqlBlockAttribute), true);

               // Only the first PlsqlBlock attribute is used. Its statement becomes PLSQL_BLOCK
               // with the name and version placeholders substituted.
               if (plsqlBlock.Length > 0)
               {
                  PlsqlBlockAttribute lobjPlsqlBlock = plsqlBlock.First();

                  // The returned method row is the parent for the parameters and references added
                  // below.
                  FndDataRow methodInfo = AddMobileMethod(appVersionInfo, appNameToPublish, appVersionToPublish, lobjPlsqlBlock.HandlerName,
                                                             lobjPlsqlBlock.MethodName, "PlsqlBlock",
                                                             lobjPlsqlBlock.Entity, lobjPlsqlBlock.Statement,
                                                             null, lobjPlsqlBlock.PreBlock,
                                                             lobjPlsqlBlock.PostBlock,
                                                             lobjPlsqlBlock.TransactionGrouping);
                  // One counter runs across all properties, so a property with two Parameter
                  // attributes takes two consecutive ordinals.
                  int ordinal = 1;
                  // Find parameters in block
                  foreach (PropertyInfo property in entityType.GetProperties())
                  {
                     // Unlike the field scan, GetProperties() without flags returns public static
                     // properties as well as public instance ones.
                     ParameterAttribute[] parameters = (ParameterAttribute[])property.GetCustomAttributes(typeof(ParameterAttribute), true);
                     foreach (ParameterAttribute lobjParameter in parameters)
                     {
                        // The data type comes from the property's CLR type with TEXT as the
                        // annotation: string gives "Text", double "Number", DateTime "Timestamp",
                        // and an unsupported type throws.
                        AddMobileMethodParam(methodInfo, appNameToPublish, appVersionToPublish, lobjPlsqlBlock.HandlerName,
                                             lobjPlsqlBlock.MethodName, lobjParameter.ParameterName, ordinal,
                                             GetFieldType(property.PropertyType, DataType.TEXT),
                                             lobjParameter.Direction.ToString());
                        ordinal++;
                     }
                  }
                  // Find entity references
                  EntityDependencyAttribute[] dependencyAttributes = (EntityDependencyAttribute[])entityType.GetCustomAttributes(typeof(EntityDependencyAttribute), true);

                  // EntityDependency attributes become method references here. A type with both
                  // Entity and PlsqlBlock attributes records each dependency twice, once under the
                  // entity and once under the method.
                  foreach (EntityDependencyAttribute dependencyAttribute in dependencyAttributes)
                  {
                     AddMobileMethodReference(methodInfo,
                                          appNameToPublish, appVersionToPublish,
                                          lobjPlsqlBlock.HandlerName,
                                          lobjPlsqlBlock.MethodName,
                                          dependencyAttribute.ReferencedEntity,
                                          dependencyAttribute.OwnColumns,
                                          dependencyAttribute.ReferencedColumns);
                  }
               }
               #endregion
            }
         }
         // The result carries the app fields plus ENTITIES, SYNC_RULES, METHODS and PARAMS tables,
         // each present only when at least one row of that kind was added.
         return appVersionInfo;
      }

      #region UTILITY METHODS TO SUPPORT META GENERATION
      /// <summary>
      /// Appends a dependency row to the entity's DEPENDENCIES table, creating and attaching that
      /// table on first use. The entity's own columns are stored as an enum, the referenced columns
      /// as text.
      /// </summary>
      private static void AddMobileEntityDependency(FndDataRow entityDef, string appName, string appVersion, string entity, string referencedEntity, string ownColumns, string referencedColumns, bool isDependentDetail, bool useObjectConnections)
      {
         // An empty table is built up front and replaced by the existing one when the key is
         // present, so the new row always lands in the table the entity holds.
         FndDataTable dependencyArray = new FndDataTable();
         if (entityDef.GetValue("DEPENDENCIES") != null)
         {
            dependencyArray = (FndDataTable)entityDef.GetValue("DEPENDENCIES");
         }
         else
         {
            entityDef.Add("DEPENDENCIES", new FndArrayAttribute(dependencyArray));
         }
         FndDataRow dependency = new FndDataRow("MOBILE_ENTITY_DEPENDENCY");
         dependency.Add("APP_NAME", new FndTextAttribute(appName));
         dependency.Add("APP_VERSION", new FndTextAttribute(appVersion));
         dependency.Add("ENTITY", new FndTextAttribute(entity));
         dependency.Add("REFERENCED_ENTITY", new FndTextAttribute(referencedEntity));
         dependency.Add("MY_COLUMNS", new FndEnumAttribute(ownColumns));
         dependency.Add("REFERENCED_COLUMNS", new FndTextAttribute(referencedColumns));
         dependency.Add("IS_DEPENDENT_DETAIL", new FndBoolAttribute(isDependentDetail));
         dependency.Add("USE_OBJECT_CONNECTIONS", new FndBoolAttribute(useObjectConnections));
         dependencyArray.Rows.Add(dependency);
      }

      /// <summary>
      /// Uses the same get-or-create pattern under the method's REFERENCES key. The row type name
      /// matches the dependency rows, but it carries handler and method names instead of an entity.
      /// </summary>
      private static void AddMobileMethodReference(FndDataRow methodDef, string appName, string appVersion, string handlerName, string methodName, string referencedEntity, string ownColumns, string referencedColumns)
      {
         FndDataTable refsArray = new FndDataTable();
         if (methodDef.GetValue("REFERENCES") != null)
         {
            refsArray = (FndDataTable)methodDef.GetValue("REFERENCES");
         }
         else
         {
            methodDef.Add("REFERENCES", new FndArrayAttribute(refsArray));
         }
         FndDataRow reference = new FndDataRow("MOBILE_ENTITY_DEPENDENCY");
         reference.Add("APP_NAME", new FndTextAttribute(appName));
         reference.Add("APP_VERSION", new FndTextAttribute(appVersion));
         reference.Add("HANDLER_NAME", new FndTextAttribute(handlerName));
         reference.Add("METHOD_NAME", new FndTextAttribute(methodName));
         reference.Add("REFERENCED_ENTITY", new FndTextAttribute(referencedEntity));
         reference.Add("MY_COLUMNS", new FndEnumAttribute(ownColumns));
         reference.Add("REFERENCED_COLUMNS", new FndTextAttribute(referencedColumns));
         refsArray.Rows.Add(reference);
      }

      /// <summary>
      /// Since data type has nullable Lookup/Enumeration which is not
      /// used anymore, get attribute annotation type
      /// </summary>
      private static string GetFieldType(Type fieldType, DataType datatype)
      {
         // The annotation checks come first and win over the CLR type: ENUM, ENUM_LOOKUP and
         // BOOLEAN map directly even for a string property.
         if (datatype == DataType.ENUM)
         {
            return "Enumeration";
         }

         if (datatype == DataType.ENUM_LOOKUP)
         {
            return "EnumerationLookup";
         }

         if (datatype == DataType.BOOLEAN)
         {
            return "Boolean";
         }

         // A null type is treated as string, and a nullable type is unwrapped, so int? is handled
         // as int.
         Type valueType = GetNonNullableType(fieldType == null ? typeof(string) : fieldType);
         if (valueType == typeof(string))
         {
            // For strings the annotation chooses the variant; any other annotation, TEXT included,
            // gives "Text".
            switch (datatype)
            {
               case DataType.UPPER_TEXT:
                  return "UppercaseText";
               case DataType.LOWER_TEXT:
                  return "LowercaseText";
               case DataType.LONG_TEXT:
                  return "LongText";
               default:
                  return "Text";
            }
         }
         // double is the only floating type handled; float and decimal fall through to the
         // exception.
         if (valueType == typeof(Double))
         {
            switch (datatype)
            {
               case DataType.CURRENCY:
                  return "Currency";
               case DataType.PERSENT:
                  return "Percentage";
               default:
                  return "Number";
            }
         }
         // int and long both map to "Integer".
         if (valueType == typeof(int))
         {
            return "Integer";
         }
         if (valueType == typeof(Int64))
         {
            return "Integer";
         }
         // For DateTime, DATE and TIME choose the narrower kinds, and any other annotation gives
         // "Timestamp".
         if (valueType == typeof(DateTime))
         {
            switch (datatype)
            {
               case DataType.DATE:
                  return "Date";
               case DataType.TIME:
                  return "Time";
               default:
                  return "Timestamp";
            }
         }
         if (valueType == typeof(byte[]))
         {
            return "Binary";
         }
         if (valueType == typeof(Boolean))
         {
            return "Boolean";
         }
         // Any other type, e.g. decimal or Guid, raises a DataConstraintException that propagates
         // out of GetMeta and stops the whole extraction.
         throw new CloudResourceException(
            CloudResourceException.ErrorType.DataConstraintException,
            string.Format("Unhandled datatype {0}", valueType.ToString()));
      }

      /// <summary>
      /// Unwraps Nullable&lt;T&gt; only. Other generic types come back unchanged, and null is
      /// returned as null.
      /// </summary>
      private static Type GetNonNullableType(Type type)
      {
         if (type != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
         {
            return type.GetGenericArguments()[0];
         }
         return type;
      }
      /// <summary>
      /// Determines wheter it is an resource type
      /// </summary>
      private static bool IsResource(Type toCheck)
      {
         // Walks the base-class chain, and Resource itself counts as a resource. Interface types
         // have a null BaseType, so the loop ends on null as well as on object.
         Type check = typeof(Resource);
         while (toCheck != typeof(object) && toCheck != null)
         {
            if (toCheck == check)
            {
               return true;
            }
            toCheck = toCheck.BaseType;
         }
         return false;
      }

      /// <summary>
      /// Determines whether entity has default where
      /// Additionally calculates ENTITY: prefix for dependent entities
      /// </summary>
      private static string GetDefaultWhere(Resource resource, string defaultWhere, Type filterOnEntity)
      {
         // Checks the interfaces of the runtime type. An IDefaultWhere implementation wins even
         // over FilterOnEntity, and the value it returns may be null.
         foreach (Type T in resource.GetType().GetInterfaces())
         {
            if (T.Equals(typeof(IDefaultWhere)))
            {
               return ((IDefaultWhere)resource).DefaultWhere;
            }
         }
         // Example: a FilterOnEntity of typeof(Order) gives "ENTITY:Order", which GetMeta treats
         // as linked details.
         if (filterOnEntity != null)
         {
            return "ENTITY:" + filterOnEntity.Name;
         }
         return defaultWhere;
      }

      /// <summary>
      /// Uses the same override pattern: an IOwnershipQuery implementation replaces the attribute
      /// text, even when it returns null.
      /// </summary>
      private static string GetOwnershipQuery(Resource resource, string ownershipQuery)
      {
         foreach (Type T in resource.GetType().GetInterfaces())
         {
            if (T.Equals(typeof(IOwnershipQuery)))
            {
               return ((IOwnershipQuery)resource).OwnershipQuery;
            }
         }
         return ownershipQuery;
      }

      /// <summary>
      /// An ITransactionGrouping implementation on the instance replaces the attribute's grouping;
      /// otherwise the attribute's text is returned.
      /// </summary>
      private static string GetTransactionGrouping(Resource resource, Type resorceType, string transactionGrouping)
      {
         foreach (Type T in resource.GetType().GetInterfaces())
         {
            if (T.Equals(typeof(ITransactionGrouping)))
            {
               return ((ITransactionGrouping)resource).TransactionGrouping;
            }
         }
         return transactionGrouping;
      }

      /// <summary>
      /// An IQueryStatement implementation on the instance replaces the attribute's query text;
      /// otherwise the attribute's text is returned.
      /// </summary>
      private static string GetQueryStatement(Resource resource, Type resorceType, string queryStatement)
      {
         foreach (Type T in resource.GetType().GetInterfaces())
         {
            if (T.Equals(typeof(IQueryStatement)))
            {
               return ((IQueryStatement)resource).QueryStatement;
            }
         }
         return queryStatement;
      }

      /// <summary>
      /// Creates attribute for the entity
      /// </summary>
      private static FndDataRow AddMobileEntityAttribute(AppVersionAttribute appAttribute, Type entityType, EntityAttribute entityAttribute, FndDataRow entityRec, string appName, string appVersion, int ordinal, FieldAttribute field, PropertyInfo property)
      {
         // create entity item     
         FndDataRow entityAttributeRow = new FndDataRow("MOBILE_ENTITY_ATTR");

         // Builds one MOBILE_ENTITY_ATTR row from the field annotation and the property, appends
         // it to the entity's ATTRIBUTES table and returns it.
         entityAttributeRow.Add("APP_NAME", new FndTextAttribute(appName));
         entityAttributeRow.Add("APP_VERSION", new FndTextAttribute(appVersion));
         // The entity name is copied from the parent entity row, so it matches the CLR type name
         // given to AddMobileEntity.
         entityAttributeRow.Add("ENTITY", new FndTextAttribute(((FndTextAttribute)entityRec["ENTITY"]).ToString()));
         entityAttributeRow.Add("ATTRIBUTE_NAME", new FndTextAttribute(field.ColumnName));
         entityAttributeRow.Add("ORDINAL", new FndNumberAttribute(ordinal));
         // GetFieldType can throw here for a property type it does not handle.
         entityAttributeRow.Add("DATATYPE", new FndEnumAttribute(GetFieldType(property.PropertyType, field.DataType)));
         entityAttributeRow.Add("LENGTH", new FndNumberAttribute(field.Length));
         entityAttributeRow.Add("MANDATORY", new FndBoolAttribute(field.Mandatory));
         // A parent key also counts as a key, so IS_KEY is true whenever IS_PARENT_KEY is.
         entityAttributeRow.Add("IS_KEY", new FndBoolAttribute(field.Key || field.ParentKey));
         entityAttributeRow.Add("IS_PARENT_KEY", new FndBoolAttribute(field.ParentKey));
         entityAttributeRow.Add("OWNED_BY_CLIENT", new FndBoolAttribute(field.OwnedByClient));
         entityAttributeRow.Add("TEMPORARY_CLIENT_KEY", new FndBoolAttribute(field.TemporaryClientKey));
         entityAttributeRow.Add("ADDED_BY_CUSTOMER", new FndBoolAttribute(false));
         entityAttributeRow.Add("PUBLISHED", new FndBoolAttribute(true));
         entityAttributeRow.Add("SQL_EXPRESSION", new FndTextAttribute(field.SqlExpression));
         // The table column falls back to the column name when none is declared.
         entityAttributeRow.Add("TABLE_COLUMN_NAME", new FndTextAttribute(field.TableColumnName != null ? field.TableColumnName : field.ColumnName));
         // The client column name is the CLR property name, not the annotated column name.
         entityAttributeRow.Add("CLIENT_COLUMN_NAME", new FndTextAttribute(property.Name));
         entityAttributeRow.Add("IGNORE_IN_RESULT", new FndBoolAttribute(field.IgnoreInResult));
         entityAttributeRow.Add("IGNORE_IN_ATTR", new FndBoolAttribute(field.IgnoreInAttr));
         entityAttributeRow.Add("UPDATE_ALLOWED_EXPRESSION", new FndTextAttribute(field.UpdateAllowedExpression));
         entityAttributeRow.Add("MANDATORY_EXPRESSION", new FndTextAttribute(field.MandatoryExpression));

         // Subclasses of BooleanFieldAttribute add the true and false texts, and lookup fields add
         // the lookup view and its columns. The two checks are independent.
         if (typeof(BooleanFieldAttribute).IsAssignableFrom(field.GetType()))
         {
            BooleanFieldAttribute boolField = (BooleanFieldAttribute)field;
            entityAttributeRow.Add("BOOLEAN_TRUE", new FndTextAttribute(boolField.BooleanTrue));
            entityAttributeRow.Add("BOOLEAN_FALSE", new FndTextAttribute(boolField.BooleanFalse));
         }
         if (typeof(EnumerationLookupFieldAttribute).IsAssignableFrom(field.GetType()))
         {
            EnumerationLookupFieldAttribute enumField = (EnumerationLookupFieldAttribute)field;
            entityAttributeRow.Add("LOOKUP_VIEW", new FndTextAttribute(enumField.LookupViewName));
            entityAttributeRow.Add("LOOKUP_KEY_COLUMN", new FndTextAttribute(enumField.LookupKeyColumnName));
            entityAttributeRow.Add("LOOKUP_VALUE_COLUMN", new FndTextAttribute(enumField.LookupValueColumnName));
         }
         // Flags are stored as their integer value, and the key is added only when some flag is
         // set.
         if (field.ClientFlags != ClientFlags.None)
         {
            entityAttributeRow.Add("CLIENT_FLAGS", new FndIntegerAttribute((int)field.ClientFlags));
         }

         entityAttributeRow.Add("PROMPT", new FndTextAttribute(field.Prompt));

         FndDataTable attArray = new FndDataTable();
         // The two branches differ only in whether a new table must be attached to the entity row.
         if (entityRec.GetValue("ATTRIBUTES") != null)
         {
            attArray = (FndDataTable)entityRec.GetValue("ATTRIBUTES");
            attArray.Rows.Add(entityAttributeRow);
         }
         else
         {
            attArray.Rows.Add(entityAttributeRow);
            entityRec.Add("ATTRIBUTES", new FndArrayAttribute(attArray));
         }
         // The translation path is added last and is null when the field has no column name.
         entityAttributeRow.Add("TRANSLATION_PATH", new FndTextAttribute(GetTranslationPath(appAttribute, entityType, entityAttribute, field)));
         return entityAttributeRow;
      }

      /// <summary>
      /// Builds a dot-separated key of the app name, the type name, an optional LU and view part,
      /// and the upper-cased column name.
      /// </summary>
      private static string GetTranslationPath(AppVersionAttribute app, Type entityType, EntityAttribute entity, FieldAttribute field)
      {
         //  app/Lu name/view name/attribute
         if (string.IsNullOrEmpty(field.ColumnName))
         {
            return null;
         }
         StringBuilder path = new StringBuilder();
         // The LU falls back to the type name and is used only when the view part is appended.
         string lu = entity.LuName ?? entityType.Name;
         string vw = entity.ViewName;
         path.Append(app.Name).Append(".").Append(entityType.Name);
         // The view part is added only for plain view columns: a view is named, the field has no
         // SqlExpression, and it is not ignored in results.
         if (!string.IsNullOrEmpty(vw) && string.IsNullOrEmpty(field.SqlExpression) && !field.IgnoreInResult)
         {
            vw = vw.ToUpper();
            path.Append(".").Append(lu).Append(".").Append(vw);
         }
         // Example: app "Work", type "Customer", LuName "CustomerInfo", view "customer_info" and
         // column "Name" give "Work.Customer.CustomerInfo.CUSTOMER_INFO.NAME". The same field with
         // a SqlExpression gives "Work.Customer.NAME".
         path.Append(".").Append(field.ColumnName.ToUpper());
         return path.ToString();
      }

      /// <summary>
      /// Creates entity item
      /// </summary>
      private static FndDataRow AddMobileEntity(FndDataRow appVersionInfo, string appName, string appVersion, string entity, string luName, string viewName, string pkgName, string tableName, bool isOptionalEntity, string queryStmt, string defaultWhere, bool insertAllow, bool updateAllow, bool deleteAllow, string tnxGroup, string objversionFormat, bool isSystemEntity, bool objectConnectionProvider, string luColumnName, string keyRefColumn)
      {
         // The placeholders are replaced by the value quoted as a SQL string literal, e.g. name
         // "XApp" becomes "'XApp'".
         string substitutedAppName = string.Format("'{0}'", appName);
         string substitutedAppVersion = string.Format("'{0}'", appVersion);

         FndDataTable entityArray = new FndDataTable();
         // Get-or-create of the ENTITIES table on the app row.
         if (appVersionInfo.GetValue("ENTITIES") != null)
         {
            entityArray = (FndDataTable)appVersionInfo.GetValue("ENTITIES");
         }
         else
         {
            appVersionInfo.Add("ENTITIES", new FndArrayAttribute(entityArray));
         }

         FndDataRow entityItem = new FndDataRow("MOBILE_APP_ENTITY");
         entityItem.Add("APP_NAME", new FndTextAttribute(appName));
         entityItem.Add("APP_VERSION", new FndTextAttribute(appVersion));
         entityItem.Add("ENTITY", new FndTextAttribute(entity));
         entityItem.Add("LU_NAME", new FndTextAttribute(luName));
         entityItem.Add("VIEW_NAME", new FndTextAttribute(viewName));
         entityItem.Add("PACKAGE_NAME", new FndTextAttribute(pkgName));
         entityItem.Add("OPTIONAL_ENTITY", new FndBoolAttribute(isOptionalEntity));
         entityItem.Add("TABLE_NAME", new FndTextAttribute(tableName));
         // Texts are trimmed and then placeholder-substituted, while null texts stay null.
         entityItem.Add("QUERY_STATEMENT", new FndTextAttribute(queryStmt != null ? queryStmt.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         entityItem.Add("DEFAULT_WHERE", new FndTextAttribute(defaultWhere != null ? defaultWhere.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         entityItem.Add("INSERT_ALLOWED", new FndBoolAttribute(insertAllow));
         entityItem.Add("UPDATE_ALLOWED", new FndBoolAttribute(updateAllow));
         entityItem.Add("DELETE_ALLOWED", new FndBoolAttribute(deleteAllow));
         entityItem.Add("ADDED_BY_CUSTOMER", new FndBoolAttribute(false));
         entityItem.Add("TRANSACTION_GROUPING", new FndTextAttribute(tnxGroup));
         entityItem.Add("OBJVERSION_FORMAT", new FndTextAttribute(objversionFormat));
         entityItem.Add("IS_SYSTEM_ENTITY", new FndBoolAttribute(isSystemEntity));

         // Provider columns are added only for a provider entity; otherwise these keys are absent
         // rather than false.
         if (objectConnectionProvider)
         {
            entityItem.Add("OBJECT_CONNECTION_PROVIDER", new FndBoolAttribute(objectConnectionProvider));
            entityItem.Add("LU_NAME_COLUMN", new FndTextAttribute(luColumnName));
            entityItem.Add("KEY_REF_COLUMN", new FndTextAttribute(keyRefColumn));
         }
         // The returned row is the parent under which GetMeta hangs dependencies and attributes.
         entityArray.Rows.Add(entityItem);
         return entityItem;
      }


      /// <summary>
      /// Creates synchronization rule
      /// </summary>
      private static FndDataRow AddMobileSyncRule(FndDataRow appVersionInfo, string appName, string appVersion, string entity, string handler, string syncMethod, string queryMethod, string ruleType, string delivery, string ownershipQuery, int defaultFrequency, string defaultSchedule, int ordinal, string pushGuard, string synchronizationGroup, bool pushNotifyOnCreate, bool pushNotifyOnModify, bool pushNotifyOnRemove, string pushNotifyBlock)
      {
         // To substitute appname and version to query / where statements
         string substitutedAppName = string.Format("'{0}'", appName);
         // The quoted values are applied to the ownership query, the push guard and the hook
         // block; the other texts are stored as given.
         string substitutedAppVersion = string.Format("'{0}'", appVersion);

         FndDataTable rulesArray = new FndDataTable();
         // Get-or-create of the SYNC_RULES table on the app row.
         if (appVersionInfo.GetValue("SYNC_RULES") != null)
         {
            rulesArray = (FndDataTable)appVersionInfo.GetValue("SYNC_RULES");
         }
         else
         {
            appVersionInfo.Add("SYNC_RULES", new FndArrayAttribute(rulesArray));
         }
         FndDataRow rule = new FndDataRow("MOBILE_SYNC_RULE");
         rule.Add("APP_NAME", new FndTextAttribute(appName));
         rule.Add("APP_VERSION", new FndTextAttribute(appVersion));
         rule.Add("ENTITY", new FndTextAttribute(entity));
         rule.Add("HANDLER", new FndTextAttribute(handler));
         rule.Add("SYNC_METHOD", new FndTextAttribute(syncMethod));
         rule.Add("QUERY_METHOD", new FndTextAttribute(queryMethod));
         rule.Add("RULE_TYPE", new FndEnumAttribute(ruleType));
         rule.Add("DELIVERY_METHOD", new FndEnumAttribute(delivery));
         rule.Add("DEFAULT_FREQUENCY", new FndNumberAttribute(defaultFrequency));
         rule.Add("DEFAULT_SCHEDULE", new FndTextAttribute(defaultSchedule));
         rule.Add("SYNC_GROUP", new FndTextAttribute(synchronizationGroup));
         rule.Add("OWNERSHIP_QUERY", new FndTextAttribute(ownershipQuery != null ? ownershipQuery.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         rule.Add("PUSH_GUARD_CONDITION", new FndTextAttribute(pushGuard != null ? pushGuard.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         // Rules built here are always flagged as metadata driven.
         rule.Add("IS_META_DATA_DRIVEN", new FndBoolAttribute(true));
         rule.Add("ORDINAL", new FndNumberAttribute(ordinal));
         rule.Add("PUSH_CUST_NOTIFY_HOOK_DEF", new FndTextAttribute(pushNotifyBlock != null ? pushNotifyBlock.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         // A non-empty hook block turns on custom notification and forces the create, modify and
         // remove flags to false, whatever the attribute asked for.
         if (string.IsNullOrEmpty(pushNotifyBlock))
         {
            rule.Add("PUSH_CUST_NOTIFY_ENABLE", new FndBoolAttribute(false));
            rule.Add("PUSH_NOTIFY_ON_CREATE", new FndBoolAttribute(pushNotifyOnCreate));
            rule.Add("PUSH_NOTIFY_ON_MODIFY", new FndBoolAttribute(pushNotifyOnModify));
            rule.Add("PUSH_NOTIFY_ON_REMOVE", new FndBoolAttribute(pushNotifyOnRemove));
         }
         else
         {
            rule.Add("PUSH_CUST_NOTIFY_ENABLE", new FndBoolAttribute(true));
            rule.Add("PUSH_NOTIFY_ON_CREATE", new FndBoolAttribute(false));
            rule.Add("PUSH_NOTIFY_ON_MODIFY", new FndBoolAttribute(false));
            rule.Add("PUSH_NOTIFY_ON_REMOVE", new FndBoolAttribute(false));
         }
         rulesArray.Rows.Add(rule);
         return rule;
      }


      /// <summary>
      /// Creates method
      /// </summary>
      private static FndDataRow AddMobileMethod(FndDataRow appVersionInfo, string appName, string appVersion, string handler, string methodName, string type, string entityName, string plsqlBlock, string stateEvent, string preBlock, string postBlock, string tnxGroup)
      {
         // To substitute appname and version to query / where statements
         string substitutedAppName = string.Format("'{0}'", appName);
         // Substitution applies to the PL/SQL, pre and post blocks; the state event text and
         // transaction grouping are stored unchanged.
         string substitutedAppVersion = string.Format("'{0}'", appVersion);

         FndDataTable methodArray = new FndDataTable();
         // Get-or-create of the METHODS table on the app row; the returned method row is where
         // parameters and references attach.
         if (appVersionInfo.GetValue("METHODS") != null)
         {
            methodArray = (FndDataTable)appVersionInfo.GetValue("METHODS");
         }
         else
         {
            appVersionInfo.Add("METHODS", new FndArrayAttribute(methodArray));
         }
         FndDataRow method = new FndDataRow("MOBILE_APP_METHOD");
         method.Add("APP_NAME", new FndTextAttribute(appName));
         method.Add("APP_VERSION", new FndTextAttribute(appVersion));
         method.Add("HANDLER_NAME", new FndTextAttribute(handler));
         method.Add("METHOD_NAME", new FndTextAttribute(methodName));
         method.Add("METHOD_TYPE", new FndEnumAttribute(type));
         method.Add("ENTITY_NAME", new FndTextAttribute(entityName));
         method.Add("PLSQL_BLOCK", new FndTextAttribute(plsqlBlock != null ? plsqlBlock.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         method.Add("STATE_EVENT", new FndTextAttribute(stateEvent));
         method.Add("PRE_BLOCK", new FndTextAttribute(preBlock != null ? preBlock.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         method.Add("POST_BLOCK", new FndTextAttribute(postBlock != null ? postBlock.Trim().Replace("@APP_NAME@", substitutedAppName).Replace("@APP_VERSION@", substitutedAppVersion) : null));
         method.Add("TRANSACTION_GROUPING", new FndTextAttribute(tnxGroup));
         methodArray.Rows.Add(method);
         return method;
      }

      /// <summary>
      /// Adds a parameter row under the method's PARAMETERS table using the same get-or-create
      /// pattern; data type and direction are stored as enum texts.
      /// </summary>
      private static FndDataRow AddMobileMethodParam(FndDataRow methodDef, string appName, string appVersion, string handler, string methodName, string paramName, int ordinal, string dataType, string direction)
      {
         FndDataTable paramArray = new FndDataTable();
         if (methodDef.GetValue("PARAMETERS") != null)
         {
            paramArray = (FndDataTable)methodDef.GetValue("PARAMETERS");
         }
         else
         {
            methodDef.Add("PARAMETERS", new FndArrayAttribute(paramArray));
         }
         FndDataRow parameter = new FndDataRow("MOBILE_APP_METHOD_PARAM");
         parameter.Add("APP_NAME", new FndTextAttribute(appName));
         parameter.Add("APP_VERSION", new FndTextAttribute(appVersion));
         parameter.Add("HANDLER_NAME", new FndTextAttribute(handler));
         parameter.Add("METHOD_NAME", new FndTextAttribute(methodName));
         parameter.Add("PARAMETER_NAME", new FndTextAttribute(paramName));
         parameter.Add("ORDINAL", new FndNumberAttribute(ordinal));
         parameter.Add("DATATYPE", new FndEnumAttribute(dataType));
         parameter.Add("DIRECTION", new FndEnumAttribute(direction));
         paramArray.Rows.Add(parameter);
         return parameter;
      }

      /// <summary>
      /// Adds a row to the app-level PARAMS table. All values are text, and no placeholder
      /// substitution is applied.
      /// </summary>
      private static FndDataRow AddMobileAppParam(FndDataRow appVersionInfo, string appName, string appVersion, string parameter, string desc, string value, string domain, string domainDesc, string valueType, string category)
      {
         FndDataTable paramArray = new FndDataTable();
         if (appVersionInfo.GetValue("PARAMS") != null)
         {
            paramArray = (FndDataTable)appVersionInfo.GetValue("PARAMS");
         }
         else
         {
            appVersionInfo.Add("PARAMS", new FndArrayAttribute(paramArray));
         }
         FndDataRow param = new FndDataRow("MOBILE_APPLICATION_PARAM");
         param.Add("APP_NAME", new FndTextAttribute(appName));
         param.Add("APP_VERSION", new FndTextAttribute(appVersion));
         param.Add("PARAMETER", new FndTextAttribute(parameter));
         param.Add("PARAMETER_DESC", new FndTextAttribute(desc));
         param.Add("VALUE", new FndTextAttribute(value));
         param.Add("DOMAIN", new FndTextAttribute(domain));
         param.Add("DOMAIN_DESC", new FndTextAttribute(domainDesc));
         param.Add("VALUE_TYPE", new FndTextAttribute(valueType));
         param.Add("CATEGORY", new FndTextAttribute(category));

         paramArray.Rows.Add(param);
         return param;
      }

      #endregion
      #endregion

      #region Write Translation XML file
      /// <summary>
      /// Create app localization file in xml format
      /// </summary>  
      public static void WriteLocalizationFileData(StreamWriter file, App app)
      {
         // The XML is written line by line straight into the caller's writer.
         Assembly currentAppAssembly = app.Assembly;

         //Find app version
         AppVersionAttribute[] appVersionAttributes = (AppVersionAttribute[])currentAppAssembly.GetCustomAttributes(typeof(AppVersionAttribute), false);

         // Without AppVersion, a red console banner is printed and the method returns before
         // writing anything to the file.
         if (appVersionAttributes.Length == 0)
         {

            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine();
            Console.WriteLine("***********************************************************************");
            Console.WriteLine(" Failed to generate localization file:  Missing AppVersion annotation!");
            Console.WriteLine("***********************************************************************");
            Console.WriteLine();
            Console.ResetColor();
            return;
         }

         string applicationName = appVersionAttributes[0].Name;
         // The component becomes the module attribute of the root element.
         string applicationComponentName = appVersionAttributes[0].Component;

         file.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
         file.WriteLine(string.Format("<Apps version=\"1.0\" module=\"{0}\" type=\"MOBILE\" layer=\"Core\">", applicationComponentName));
         file.WriteLine(string.Format("   <App name=\"{0}\">", applicationName));

         // Uses the same Resource test as GetMeta; only types with an Entity attribute produce an
         // Entity element.
         Type[] types = currentAppAssembly.GetTypes();
         foreach (Type entityType in types)
         {

            if (IsResource(entityType))
            {
               EntityAttribute[] entityAttributes = (EntityAttribute[])entityType.GetCustomAttributes(typeof(EntityAttribute), true);
               if (entityAttributes.Length > 0)
               {
                  file.WriteLine(string.Format("      <Entity name = \"{0}.{1}\">", applicationName, entityType.Name));
                  // The entity text is the type name split into words, e.g. "WorkOrder" becomes
                  // "Work Order".
                  file.WriteLine(string.Format("         <Text>{0}</Text>", ToProperCase(entityType.Name)));

                  EntityAttribute entityAttribute = entityAttributes[0];
                  string viewName = entityAttribute.ViewName;
                  // When a view is named, an LU element is written and the field filter below
                  // changes.
                  if (!string.IsNullOrEmpty(viewName))
                  {
                     viewName = viewName.ToUpper();
                     file.WriteLine(string.Format("         <LU name = \"{0}\">", entityAttribute.LuName));
                     file.WriteLine(string.Format("            <View name = \"{0}\"/>", entityAttribute.ViewName));
                     file.WriteLine("         </LU>");
                  }

                  PropertyInfo[] properties = entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                  foreach (PropertyInfo property in properties)
                  {
                     FieldAttribute[] fieldAttributes = (FieldAttribute[])property.GetCustomAttributes(typeof(FieldAttribute), true);
                     // Only the first Field attribute of each property is considered, and system
                     // columns are skipped regardless of case.
                     if (fieldAttributes.Length > 0 && !IsSystemField(fieldAttributes[0].ColumnName))
                     {
                        // With a view, only computed fields (those with a SqlExpression) get texts
                        // here; without a view, every non-system field does.
                        if (string.IsNullOrEmpty(viewName) || !string.IsNullOrEmpty(fieldAttributes[0].SqlExpression))
                        {
                           if (!string.IsNullOrEmpty(fieldAttributes[0].ColumnName))
                           {
                              // The prompt comes from the annotation, else from the property name,
                              // e.g. "order_no" gives "Order No".
                              string prompt = fieldAttributes[0].Prompt ?? ToPrompt(property.Name);
                              file.WriteLine(string.Format("         <Attribute ID = \"{0}.{1}.{2}\">", applicationName, entityType.Name, fieldAttributes[0].ColumnName));
                              file.WriteLine(string.Format("            <Text>{0}</Text>", prompt));
                              file.WriteLine("         </Attribute>");
                           }
                        }
                     }
                  }
                  // Closes the Entity element opened for this type after all its attribute texts
                  // have been written.
                  file.WriteLine("      </Entity>");
               }
            }
         }

         // The closing tags are reached only when AppVersion was found, so a written file always
         // ends with balanced App and Apps elements.
         file.WriteLine("   </App>");
         file.WriteLine("</Apps>");
      }

      /// <summary>
      /// A null or empty name is never a system field.
      /// </summary>
      private static bool IsSystemField(string fieldName)
      {
         if (string.IsNullOrEmpty(fieldName))
         {
            return false;
         }
         return SYSTEM_FIELD_NAME.Contains(fieldName.ToUpper());
      }

      /// <summary>
      /// Null stays null, and a single character is upper-cased. Text with underscores is split
      /// into tokens, each proper-cased and joined with spaces. For example, "a__b" gives "A  B"
      /// because the empty middle token adds nothing but its separators stay.
      /// </summary>
      private static string ToPrompt(string text)
      {
         if (text == null)
         {
            return text;
         }
         else if (text.Length < 2)
         {
            return text.ToUpper();
         }
         else if (text.Contains("_"))
         {
            StringBuilder sp = new StringBuilder();
            string[] tokens = text.Split('_');
            for (int i = 0; i < tokens.Length; i++)
            {
               if (i > 0)
               {
                  sp.Append(' ');
               }
               sp.Append(ToProperCase(tokens[i]));
            }
            return sp.ToString();
         }
         return ToProperCase(text);
      }

      /// <summary>
      /// Inserts a space at each word boundary and upper-cases each word's first character; every
      /// other character keeps its case.
      /// </summary>
      private static string ToProperCase(string text)
      {
         if (text == null)
         {
            return text;
         }
         else if (text.Length < 2)
         {
            return text.ToUpper();
         }
         StringBuilder sb = new StringBuilder();
         sb.Append(text[0].ToString().ToUpper());
         for (int i = 1; i < text.Length; i++)
         {
            bool newWord = false;
            // A digit following a non-digit starts a new word, e.g. "Item2" gives "Item 2".
            if (Char.IsNumber(text[i]) && !Char.IsNumber(text[i - 1]))
            {
               newWord = true;
            }
            else if (Char.IsLetter(text[i]) && Char.IsNumber(text[i - 1]))
            {
               // A letter following a digit starts a new word, e.g. "2nd" gives "2 Nd".
               newWord = true;
            }
            else if (i < text.Length - 1 && Char.IsUpper(text[i]))
            {
               // An upper-case letter starts a word when either neighbour is lower case, so
               // "XMLData" gives "XML Data" and "OrderNo2" gives "Order No 2". The last character
               // is never split off this way, so "OrderA" stays "OrderA".
               if (Char.IsLower(text[i - 1]) || Char.IsLower(text[i + 1]))
               {
                  newWord = true;
               }
            }
            if (newWord)
            {
               sb.Append(' ');
               sb.Append(text[i].ToString().ToUpper());
            }
            else
            {
               sb.Append(text[i].ToString());
            }
         }
         return sb.ToString();
      }
      #endregion
   }
}
