/*
 * Checks an application's metadata row and its nested tables against naming rules and against
 * dictionary data read from a server. The nested tables hold entities, attributes, dependencies,
 * methods, parameters, sync rules and app parameters. ValidateMeta walks them in a fixed order and
 * passes one result list to every check, so findings pile up instead of stopping at the first one.
 * Server queries go through whichever backend the instance was built with, a Resource or a
 * CustomerServer. If the list holds any entry at the end, warnings included, a MetaException
 * carrying the whole list is thrown.
 */
using Weltador.Cloud.ObjectModel;
using Weltador.Cloud.ObjectModel.Exceptions;
using Weltador.Cloud.Scripting;
using Weltador.Fnd.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Weltador.Cloud.AppBase
{
    /// <summary>
    /// Can only be built through the two GetInstance factories, and each one sets exactly one
    /// backend field. No other state is kept between calls, so one instance can validate several
    /// apps in turn.
    /// </summary>
    public class MetaDataValidatorUtil
    {
        /// <summary>
        /// Used for server calls only when customerRes is null; see ExecuteServerCommands and
        /// ExecuteServerCall.
        /// </summary>
        private CustomerServer customerServer;
        /// <summary>
        /// Takes precedence over customerServer whenever it is set.
        /// </summary>
        private Resource customerRes;

        /// <summary>
        /// Yields one row when the LU name is present in the dictionary LU table. The caller only
        /// looks at the row count, never at the value.
        /// </summary>
        private const String CheckEntityExist = "SELECT 1 \r\n" + 
                                                "                                                FROM &AO.DICTIONARY_SYS_LU \r\n" + 
                                                "                                                WHERE LU_NAME = :LU_NAME";

        /// <summary>
        /// The (+) outer join keeps view columns whose enumeration has no matching LU row; for
        /// those, logical_unit_type comes back null, which ValidateEntityAttribute reads as no LU
        /// reference. LoadViewColumns reads the result by position 0 to 7, so the select list order
        /// must not change.
        /// </summary>
        private const String GetViewColumn = "SELECT  col.COLUMN_NAME, col.COLUMN_DATATYPE, col.TABLE_COLUMN_NAME, \r\n" +
                                                "                                                col.enumeration, col.column_reference, col.type_flag, col.insert_flag, \r\n" +
                                                "                                                dsl.logical_unit_type \r\n" +
                                                "                                                FROM &AO.dictionary_sys_view_column col, &AO.dictionary_sys_lu dsl\r\n" +
                                                "                                                WHERE  col.enumeration = dsl.lu_name(+)\r\n" +
                                                "                                                AND VIEW_NAME=:VIEW_NAME";

        /// <summary>
        /// One column per row; LoadTableColumns stores each name as both key and value.
        /// </summary>
        private const String GetTableColumn = "SELECT COLUMN_NAME \r\n" +
                                                "                                                FROM &AO.dictionary_sys_tab_columns \r\n" +
                                                "                                                WHERE table_name = :TABLE_NAME";

        /// <summary>
        /// No row means the view is unknown; otherwise ValidateView compares the first row's
        /// LU_NAME with the entity's LU name.
        /// </summary>
        private const String GetView = "SELECT LU_NAME \r\n" + 
                                        "                                                FROM &AO.DICTIONARY_SYS_VIEW \r\n" + 
                                        "                                                WHERE VIEW_NAME=:VIEW_NAME";

        /// <summary>
        /// Existence check keyed on both package and method name; only the row count is used.
        /// </summary>
        private const String CheckMethodExist = "SELECT 1 \r\n" +
                                                "                                                FROM &AO.DICTIONARY_SYS_METHOD \r\n" +
                                                "                                                WHERE PACKAGE_NAME=:PACKAGE_NAME \r\n" +
                                                "                                                AND METHOD_NAME=:METHOD_NAME";

        /// <summary>
        /// The BOOLEAN is turned into the text 'TRUE' or 'FALSE' because the result bind variable
        /// is a string. ValidateRowKey then hands that text to bool.Parse, which accepts either
        /// spelling without regard to case.
        /// </summary>
        private const String CheckRowKey = "declare\r\n" +
                                           "                                               row_key_enabled BOOLEAN;\r\n" +
                                           "                                             begin\r\n" +
                                           "                                               row_key_enabled := Database_Sys.Is_Rowkey_Enabled__(:lu);\r\n" +
                                           "                                               :result:=CASE WHEN row_key_enabled THEN 'TRUE' ELSE 'FALSE' END;\r\n" +
                                           "                                             end;";

        /// <summary>
        /// Private so that every instance gets a backend through a factory.
        /// </summary>
        private MetaDataValidatorUtil() { }

        /// <summary>
        /// Leaves customerRes null, so all server calls go to this CustomerServer.
        /// </summary>
        public static MetaDataValidatorUtil GetInstance(CustomerServer customerServer)
        {
            return new MetaDataValidatorUtil { customerServer = customerServer };
        }

        /// <summary>
        /// Leaves customerServer null; server calls go to this Resource.
        /// </summary>
        public static MetaDataValidatorUtil GetInstance(Resource customerRes)
        {
            return new MetaDataValidatorUtil { customerRes = customerRes };
        }

        /// <summary>
        /// Runs every check and throws a MetaException if any finding was recorded. ENTITIES is
        /// read before METHODS and SYNC_RULES because both later sections look entities up by name
        /// in that table.
        /// </summary>
        public void ValidateMeta(FndDataRow appMeta)
        {
            List<MetaValidationResult> result = new List<MetaValidationResult>();

            FndDataTable entities = new FndDataTable();

            System.Diagnostics.Trace.TraceError(String.Format("Validating Application: {0} {1}...", ((object)appMeta["APP_NAME"]).ToString(), ((object)appMeta["APP_VERSION"]).ToString()));

            ValidateApp(result, appMeta);

            // When ENTITIES is absent, the empty table created above stays in place. Later
            // GetEntity lookups then return null, and method and sync-rule checks report a missing
            // entity.
            if (appMeta.GetValue("ENTITIES") != null)
            {
                entities = (FndDataTable)appMeta.GetValue("ENTITIES");
                foreach (FndDataRow entityDef in entities)
                {
                    ValidateEntity(result, entityDef);

                    // Attribute checks run only when ValidateView returns true. An unknown view,
                    // or a blank view name on a non-system entity, skips them, so one missing view
                    // does not also yield an error for every column.
                    if (ValidateView(result, entityDef))
                    {
                        if (entityDef.GetValue("ATTRIBUTES") != null)
                        {
                            // Both column lists are fetched once per entity and shared by all of
                            // its attributes, which keeps server round trips to two per entity.
                            Dictionary<string, DicViewColumn> serverViewColList = LoadViewColumns(entityDef);
                            Dictionary<string, string> serverTableColList = LoadTableColumns(entityDef);

                            foreach (FndDataRow entityAttrDef in (FndDataTable)entityDef.GetValue("ATTRIBUTES"))
                            {
                                ValidateEntityAttribute(result, serverViewColList, serverTableColList, entityDef, entityAttrDef);
                            }
                        }
                    }

                    // Dependencies are checked whatever the view result was.
                    if (entityDef.GetValue("DEPENDENCIES") != null)
                    {
                        foreach (FndDataRow entityRefDef in (FndDataTable)entityDef.GetValue("DEPENDENCIES"))
                        {
                            ValidateEntDependency(result, entityRefDef);
                        }
                    }
                }
            }

            if (appMeta.GetValue("METHODS") != null)
            {
                foreach (FndDataRow methodDef in (FndDataTable)appMeta.GetValue("METHODS"))
                {
                    // Parameters are checked only when ValidateMethod returns true. It returns
                    // false only when the handler name fails the character check, or the method
                    // name fails it for PlsqlBlock methods.
                    if (ValidateMethod(result, entities, methodDef))
                    {
                        if (methodDef.GetValue("PARAMETERS") != null)
                        {
                            foreach (FndDataRow paramsDef in (FndDataTable)methodDef.GetValue("PARAMETERS"))
                            {
                                ValidateMethodParam(result, methodDef, paramsDef);
                            }
                        }
                    }
                }
            }

            if (appMeta.GetValue("SYNC_RULES") != null)
            {
                foreach (FndDataRow syncRule in (FndDataTable)appMeta.GetValue("SYNC_RULES"))
                {
                    string ruleEntity = (string)syncRule.GetValue("ENTITY");
                    // Null when no entity carries that exact name; ValidateSyncRule reports this
                    // as an error.
                    FndDataRow entityDef = GetEntity(entities, ruleEntity);
                    ValidateSyncRule(result, syncRule, entityDef);
                }
            }

            if (appMeta.GetValue("PARAMS") != null)
            {
                foreach (FndDataRow paramRule in (FndDataTable)appMeta.GetValue("PARAMS"))
                {
                    ValidateAppParam(result, paramRule);
                }
            }

            System.Diagnostics.Trace.TraceError(String.Format("Validating Application: Success for app '{0} {1}'", ((object)appMeta["APP_NAME"]).ToString(), ((object)appMeta["APP_VERSION"]).ToString()));
            // Any entry counts here, so a run that found only warnings still throws.
            if (result.Count > 0)
            {
                throw new MetaException(result);
            }
        }

        /// <summary>
        /// Returns the view's columns keyed by COLUMN_NAME as the dictionary returns it. Callers
        /// look keys up in upper case, so the map is expected to hold upper-case names. A view
        /// returning the same column name twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<String, DicViewColumn> LoadViewColumns(FndDataRow entityDef)
        {
            string viewName = (string)entityDef.GetValue("VIEW_NAME");

            ServerCommandCollection runtimeServCallCol = new ServerCommandCollection("GetColumnTrans");

            ServerSelect columnListSelectCall = new ServerSelect("GetColumnSelect");
            columnListSelectCall.Statement = GetViewColumn;
            columnListSelectCall.PageSize = 1000;
            // Upper-casing the bound name makes the lookup independent of the casing used in the
            // meta, provided the dictionary stores names in upper case.
            columnListSelectCall.SetBindVariable("VIEW_NAME", viewName.ToUpper());
            runtimeServCallCol.AddServerCall(columnListSelectCall);

            ServerCommandCollection retServCallCol = ExecuteServerCommands(runtimeServCallCol);

            // Execution hands back a collection, and the select is fetched from it by the name it
            // was added under; the original call object is not read for results.
            ServerResultSet resultSet = ((ServerSelect)retServCallCol[columnListSelectCall.Name]).ResultSet;

            Dictionary<String, DicViewColumn> viewRefList = new Dictionary<String, DicViewColumn>();
            for (int i = 0; i < resultSet.RowCount; i++)
            {
                DicViewColumn otbVal = new DicViewColumn();

                otbVal.columnName = (String)resultSet[i][0];
                otbVal.datatype = (String)resultSet[i][1];
                otbVal.tableColumnName = (String)resultSet[i][2];
                otbVal.enumeration = (String)resultSet[i][3];
                otbVal.colRef = (String)resultSet[i][4];
                otbVal.colTypeFlag = (String)resultSet[i][5];
                otbVal.colTReqFlag = (String)resultSet[i][6];
                otbVal.luType = (String)resultSet[i][7];
                viewRefList.Add((String)resultSet[i][0], otbVal);
            }

            return viewRefList;
        }

        /// <summary>
        /// Returns an empty map when TABLE_NAME is null or empty. ValidateEntityAttribute treats an
        /// empty map as a reason to skip its table-column existence check, and the same happens
        /// when the table has no columns in the dictionary.
        /// </summary>
        private Dictionary<String, String> LoadTableColumns(FndDataRow entityDef)
        {
            String tableName = (string)entityDef.GetValue("TABLE_NAME");
            Dictionary<String, String> dicTableList = new Dictionary<String, String>();

            if (tableName != null && tableName.Length > 0)
            {
                ServerCommandCollection runtimeServCallCol = new ServerCommandCollection("GetColumnTrans");

                ServerSelect columnListSelectCall = new ServerSelect("GetColumnSelect");
                columnListSelectCall.Statement = GetTableColumn;
                columnListSelectCall.PageSize = 1000;
                columnListSelectCall.SetBindVariable("TABLE_NAME", tableName.ToUpper());
                runtimeServCallCol.AddServerCall(columnListSelectCall);

                ServerCommandCollection retServCallCol = ExecuteServerCommands(runtimeServCallCol);

                ServerResultSet resultSet = ((ServerSelect)retServCallCol[columnListSelectCall.Name]).ResultSet;

                for (int i = 0; i < resultSet.RowCount; i++)
                {
                    // Key and value are the same, so the map works as a set of column names. A
                    // repeated name would make Add throw.
                    dicTableList.Add((String)resultSet[i][0], (String)resultSet[i][0]);
                }
            }

            return dicTableList;
        }

        /// <summary>
        /// Holds one row of the GetViewColumn query. colRef holds column_reference, colTypeFlag
        /// holds type_flag, colTReqFlag holds insert_flag, and luType holds logical_unit_type,
        /// which is null when the enumeration has no LU row. Within this class only tableColumnName
        /// and luType are read.
        /// </summary>
        public class DicViewColumn
        {
            public String columnName { set; get; }
            public String datatype { set; get; }
            public String tableColumnName { set; get; }
            public String enumeration { set; get; }
            public String colRef { set; get; }
            public String colTypeFlag { set; get; }
            public String colTReqFlag { set; get; }
            public String luType { set; get; }
        }

        /// <summary>
        /// Spaces are allowed in the app name, while underscores are not and case is not checked.
        /// For example, "Field Service" passes and "Field_Service" is an error.
        /// </summary>
        private void ValidateApp(List<MetaValidationResult> result, FndDataRow AppVersionInfo)
        {
            String appName = (String)AppVersionInfo.GetValue("APP_NAME");

            ValidateAlphanumericChars(result, null, "App Name", appName, true, false, false);
        }

        /// <summary>
        /// OPTIONAL_ENTITY, IS_SYSTEM_ENTITY and the three *_ALLOWED values must hold booleans,
        /// because the unboxing casts throw on null. For optional entities, server-side failures
        /// are recorded as warnings rather than errors.
        /// </summary>
        private void ValidateEntity(List<MetaValidationResult> result, FndDataRow entityDef)
        {
            String entityName = (String)entityDef.GetValue("ENTITY");
            String luName = (String)entityDef.GetValue("LU_NAME");
            bool optionalEntity = (bool)entityDef.GetValue("OPTIONAL_ENTITY");

            ValidateAlphanumericChars(result, null, "Entity Name", entityName, false, false, false);
            ValidateAlphanumericChars(result, null, "Lu Name", luName, false, false, false);
            ValidateTable(result, entityDef);

            // Only non-system entities are checked for row-key support, with one PL/SQL call per
            // entity.
            if (!(bool)entityDef.GetValue("IS_SYSTEM_ENTITY"))
            {
                if (!ValidateRowKey(luName))
                {
                    addResult(result, string.Format("Plsql LU '{0}' does not enables rowkey.", luName),
                        optionalEntity ? ValidationType.WARNING : ValidationType.ERROR);
                }
            }

            if (!(bool)entityDef.GetValue("IS_SYSTEM_ENTITY"))
            {
                // The LU existence query runs only when QUERY_STATEMENT is present and empty. An
                // entity with a query statement, or with a null one, skips it.
                if (entityDef.GetValue("QUERY_STATEMENT") != null && ((object)entityDef.GetValue("QUERY_STATEMENT")).ToString().Length <= 0)
                {
                    ServerCommandCollection runtimeServCallCol = new ServerCommandCollection("CheckEntityExistTrans");

                    ServerSelect columnListSelectCall = new ServerSelect("CheckEntityExistSelect");
                    columnListSelectCall.Statement = CheckEntityExist;
                    columnListSelectCall.SetBindVariable("LU_NAME", luName);
                    runtimeServCallCol.AddServerCall(columnListSelectCall);

                    ServerCommandCollection retServCallCol = ExecuteServerCommands(runtimeServCallCol);

                    ServerResultSet resultSet = ((ServerSelect)retServCallCol[columnListSelectCall.Name]).ResultSet;

                    if (resultSet.RowCount <= 0)
                    {
                        addResult(result, string.Format("Plsql LU '{0}' does not exist in WELTADOR Server", luName),
                            optionalEntity ? ValidationType.WARNING : ValidationType.ERROR);
                    }
                }
            }

            String packageName = (String)entityDef.GetValue("PACKAGE_NAME");
            bool insertAllowed = (bool)entityDef.GetValue("INSERT_ALLOWED");
            bool updateAllowed = (bool)entityDef.GetValue("UPDATE_ALLOWED");
            bool deleteAllowed = (bool)entityDef.GetValue("DELETE_ALLOWED");
            // An entity counts as write-enabled when any of the three flags is set, and then needs
            // a non-empty PACKAGE_NAME. A read-only entity may leave it out.
            if (insertAllowed || updateAllowed || deleteAllowed)
            {
                if (packageName == null || (packageName != null && packageName.Length == 0))
                {
                    addResult(result, string.Format("'PackageName' not defined for the entity '{0}'. 'WriteEnabled' entities must define 'PackageName'", entityName),
                            ValidationType.ERROR);
                }
            }
        }

        /// <summary>
        /// Only a null TABLE_NAME is reported here; an empty string passes this check.
        /// </summary>
        private void ValidateTable(List<MetaValidationResult> result, FndDataRow entityDef)
        {
            String entityName = (String)entityDef.GetValue("ENTITY");
            String tableName = (String)entityDef.GetValue("TABLE_NAME");
            bool optionalEntity = (bool)entityDef.GetValue("OPTIONAL_ENTITY");

            if (tableName == null)
            {
                addResult(result, string.Format("Table Name not defined for the entity '{0}'", entityName),
                        optionalEntity ? ValidationType.WARNING : ValidationType.ERROR);
            }            
        }

        /// <summary>
        /// Checks only the characters of the referenced entity's name, with the owning entity shown
        /// as parent in messages. The name is not looked up among the entities.
        /// </summary>
        private void ValidateEntDependency(List<MetaValidationResult> result, FndDataRow entityRefDef)
        {
            String entityName = (String)entityRefDef.GetValue("ENTITY");
            String refName = (String)entityRefDef.GetValue("REFERENCED_ENTITY");

            ValidateAlphanumericChars(result, entityName, "Reference Name", refName, false, false, false);
        }

        /// <summary>
        /// The return value decides whether attribute checks follow. A non-blank name found on the
        /// server gives true, possibly with an LU mismatch warning. A non-blank name not found
        /// gives false. A blank name gives an error and false for a non-system entity, and true for
        /// a system entity.
        /// </summary>
        private bool ValidateView(List<MetaValidationResult> result, FndDataRow entityDef)
        {
            String entityName = (String)entityDef.GetValue("ENTITY");
            String luName = (String)entityDef.GetValue("LU_NAME");
            String viewName = (String)entityDef.GetValue("VIEW_NAME");
            bool optionalEntity = (bool)entityDef.GetValue("OPTIONAL_ENTITY");

            if (viewName != null && viewName.Trim().Length > 0)
            {
                ServerCommandCollection runtimeServCallCol = new ServerCommandCollection("GetViewTrans");

                ServerSelect columnListSelectCall = new ServerSelect("GetViewSelect");
                columnListSelectCall.Statement = GetView;
                columnListSelectCall.SetBindVariable("VIEW_NAME", viewName.ToUpper());
                runtimeServCallCol.AddServerCall(columnListSelectCall);

                ServerCommandCollection retServCallCol = ExecuteServerCommands(runtimeServCallCol);

                ServerResultSet resultSet = ((ServerSelect)retServCallCol[columnListSelectCall.Name]).ResultSet;

                if (resultSet.RowCount <= 0)
                {
                    addResult(result, string.Format("View '{0}' does not exist in WELTADOR Server", viewName),
                        optionalEntity ? ValidationType.WARNING : ValidationType.ERROR);
                    return false;
                }

                // Equals is case-sensitive, so the LU names must match exactly; a mismatch is
                // reported only as a warning.
                String viewLuName = (String)resultSet[0, "LU_NAME"];
                if (!viewLuName.Equals(luName))
                {
                    if (!(bool)entityDef.GetValue("IS_SYSTEM_ENTITY"))
                    {
                        addResult(result, string.Format("View '{0}' expected in the LU '{1}', but defined as in the '{2}'", viewName, viewLuName, luName),
                            ValidationType.WARNING);
                    }
                }

                return true;
            }
            else if (!(bool)entityDef.GetValue("IS_SYSTEM_ENTITY"))
            {
                addResult(result, string.Format("View name of '{0}' does not specified in the Resource", entityName),
                       ValidationType.ERROR);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Name checks run for every attribute; the server comparisons below are skipped when
        /// IGNORE_IN_RESULT is set. Both name checks allow underscores and warn on lowercase.
        /// </summary>
        private void ValidateEntityAttribute(List<MetaValidationResult> result, Dictionary<String, DicViewColumn> serverViewColList, Dictionary<String, String> serverTableColList, FndDataRow entityDef, FndDataRow entityAttrDef)
        {
            String entityName = (String)entityDef.GetValue("ENTITY");
            String viewName = (String)entityDef.GetValue("VIEW_NAME");
            String tableName = (String)entityDef.GetValue("TABLE_NAME");
            String attrName = (String)entityAttrDef.GetValue("ATTRIBUTE_NAME");
            String tableColumnName = (String)entityAttrDef.GetValue("TABLE_COLUMN_NAME");
            String attrDatatype = (String)entityAttrDef.GetValue("DATATYPE");

            ValidateAlphanumericChars(result, entityName, "Column Name", attrName, false, true, true);
            ValidateAlphanumericChars(result, entityName, "Table Column Name", tableColumnName, false, true, true);

            if ((bool)entityAttrDef.GetValue("IGNORE_IN_RESULT"))
            {
                return;
            }

            String unQualColumnName = null;

            // The column name to look up is derived here. A non-empty SQL_EXPRESSION is used only
            // when it is a plain identifier that is not a listed pseudo-column: "ORDER_NO" gives
            // ORDER_NO, while "a.ORDER_NO", "NVL(QTY,0)" and "SYSDATE" give null. A null name
            // skips the column checks below. Without an expression, the attribute name is used.
            String sqlExpression = (String)entityAttrDef.GetValue("SQL_EXPRESSION");
            Regex regex = new Regex("^[a-zA-Z0-9_]*$");
            if (sqlExpression != null && sqlExpression.Length > 0)
            {
                string[] keywords = { "SYSDATE", "NULL", "USER", "UID", "ROWID", "ROWNUM", "ORA_ROWSCN" };
                if (regex.IsMatch(sqlExpression) && !keywords.Contains(sqlExpression))
                {
                    unQualColumnName = sqlExpression;
                }
            }
            else
            {
                unQualColumnName = attrName;
            }

            // The same condition as the LU existence check in ValidateEntity applies here. Only
            // non-system entities with an empty QUERY_STATEMENT are compared with view columns;
            // all others fall to the query-text check.
            if (!(bool)entityDef.GetValue("IS_SYSTEM_ENTITY") && entityDef.GetValue("QUERY_STATEMENT") != null && ((object)entityDef.GetValue("QUERY_STATEMENT")).ToString().Length <= 0)
            {
                if (unQualColumnName != null)
                {
                    // Lookups are upper-cased, so "OrderNo" is looked up as "ORDERNO".
                    if (serverViewColList.ContainsKey(unQualColumnName.ToUpper()))
                    {
                        DicViewColumn otbVal = (DicViewColumn)serverViewColList[unQualColumnName.ToUpper()];
                        if (tableColumnName != null)
                        {
                            // The table column name is compared only when the view column maps to
                            // a plain identifier; view columns built from expressions are skipped.
                            // The comparison is case-sensitive.
                            if (otbVal.tableColumnName != null && otbVal.tableColumnName.Length > 0 && regex.IsMatch(otbVal.tableColumnName))
                            {
                                if (!tableColumnName.Equals(otbVal.tableColumnName))
                                {
                                    addResult(result, string.Format("Table Column Name '{0}' of field '{1}' does not exist. Expected column name is '{2}'", tableColumnName, unQualColumnName, otbVal.tableColumnName),
                                    ValidationType.ERROR);
                                }
                            }

                            // Skipped when TABLE_NAME is null or the table's column list is empty.
                            // The key is looked up as given, not upper-cased as in the view
                            // lookup.
                            if (tableName != null && serverTableColList.Keys.Count > 0 && !serverTableColList.ContainsKey(tableColumnName))
                            {
                                addResult(result, string.Format("Table Column Name '{0}' of field '{1}' does not exist in the table '{2}'", tableColumnName, unQualColumnName, tableName),
                                    ValidationType.ERROR);
                            }
                        }

                        // An ENUMERATION attribute with a null luType is an error. A luType of
                        // "Enumeration" passes. Any other luType is an error when
                        // TABLE_COLUMN_NAME is null. It is also an error when TABLE_COLUMN_NAME
                        // names another view column whose luType is non-null and not
                        // "Enumeration"; if that column is missing or its luType is null, the
                        // attribute passes.
                        if (attrDatatype.Equals("ENUMERATION"))
                        {
                            if (otbVal.luType != null)
                            {
                                bool enuFlag = false;
                                if (!otbVal.luType.Equals("Enumeration"))
                                {
                                    if (tableColumnName != null)
                                    {
                                        DicViewColumn tblColRef;
                                        if (serverViewColList.TryGetValue(tableColumnName.ToUpper(), out tblColRef) && tblColRef.luType != null && !tblColRef.luType.Equals("Enumeration"))
                                        {
                                            enuFlag = true;
                                        }
                                    }
                                    else
                                    {
                                        enuFlag = true;
                                    }
                                }

                                if (enuFlag)
                                {
                                    addResult(result, string.Format("Column '{0}' of entity '{1}' is not defined as a 'Enumeration' in the server", unQualColumnName, entityName),
                                    ValidationType.ERROR);
                                    return;
                                }
                            }
                            else
                            {
                                addResult(result, string.Format("Column '{0}' of entity '{1}' cannot be defined as 'Enumeration' as lu reference is not undefined in the server", unQualColumnName, entityName),
                                ValidationType.ERROR);
                                return;
                            }
                        }
                    }
                    else
                    {
                        addResult(result, string.Format("Column '{0}' of entity '{1}' does not exist in view '{2}'", unQualColumnName, entityName, viewName),
                                ValidationType.ERROR);
                        return;
                    }
                }
            }
            else
            {
                // This is a case-insensitive substring test, not a parse. "QTY" passes when the
                // query contains "qty_old", and system entities or a null query statement skip it.
                String queryStmt = (String)entityDef.GetValue("QUERY_STATEMENT");

                if (queryStmt != null && (queryStmt.Length > 0) && unQualColumnName != null && (queryStmt.ToLower().IndexOf(unQualColumnName.ToLower()) < 0))
                {
                    addResult(result, string.Format("Column '{0}' of the '{1}' does not exist in the Query Statement", unQualColumnName, entityName),
                               ValidationType.ERROR);
                }
            }
        }

        /// <summary>
        /// Returns false only when a name check fails. A missing server method or entity is
        /// recorded but leaves the return true, so parameters are still checked. METHOD_TYPE must
        /// be non-null, and types other than StateEvent and PlsqlBlock get only the handler name
        /// check.
        /// </summary>
        private bool ValidateMethod(List<MetaValidationResult> result, FndDataTable entities, FndDataRow methodDef)
        {
            bool retFlag = true;
            
            String handlerName = (String)methodDef.GetValue("HANDLER_NAME");
            String methodName = (String)methodDef.GetValue("METHOD_NAME");
            String methodType = (String)methodDef.GetValue("METHOD_TYPE");
            String entityName = (String)methodDef.GetValue("ENTITY_NAME");

            if (!ValidateAlphanumericChars(result, null, "Handler Name", handlerName, false, false, false))
            {
                retFlag = false;
            }

            if (methodType.Equals("StateEvent"))
            {
                String stateEvent = (String)methodDef.GetValue("STATE_EVENT");

                // The lookup is exact-case by ENTITY_NAME. PACKAGE_NAME is bound as stored, not
                // upper-cased as view and table names are.
                FndDataRow entityDef = GetEntity(entities,entityName);
                if(entityDef != null)
                {
                    String packageName = (String)entityDef.GetValue("PACKAGE_NAME");
                    bool optionalEntity = (bool)entityDef.GetValue("OPTIONAL_ENTITY");

                    ServerCommandCollection runtimeServCallCol = new ServerCommandCollection("CheckMethodExistTrans");

                    ServerSelect columnListSelectCall = new ServerSelect("CheckMethodExistSelect");
                    columnListSelectCall.Statement = CheckMethodExist;
                    columnListSelectCall.SetBindVariable("PACKAGE_NAME", packageName);
                    columnListSelectCall.SetBindVariable("METHOD_NAME", methodName);
                    runtimeServCallCol.AddServerCall(columnListSelectCall);

                    ServerCommandCollection retServCallCol = ExecuteServerCommands(runtimeServCallCol);

                    ServerResultSet resultSet = ((ServerSelect)retServCallCol[columnListSelectCall.Name]).ResultSet;

                    if (resultSet.RowCount <= 0)
                    {
                        addResult(result, string.Format("Method '{0}' of package '{1}' does not exist in WELTADOR Server", methodName, packageName),
                            optionalEntity ? ValidationType.WARNING : ValidationType.ERROR);
                    }

                }
                else
                {
                    addResult(result, string.Format("Cannot find entity '{0}' mapped with the method '{1}'", entityName, methodName),
                        ValidationType.ERROR);
                }

            }
            else if (methodType.Equals("PlsqlBlock"))
            {
                // Unlike other name checks, lowercase is allowed here; the handler name is shown
                // as parent in messages.
                if (!ValidateAlphanumericChars(result, handlerName, "Method Name", methodName, false, true, false))
                {
                    retFlag = false;
                }

                String plsqlBlock = (String)methodDef.GetValue("PLSQL_BLOCK");
            }

            return retFlag;
        }

        /// <summary>
        /// The parameter name must appear somewhere in PLSQL_BLOCK, compared case-insensitively.
        /// For example, "QTY" passes when the block contains ":qty". The test is skipped when the
        /// block is null or empty.
        /// </summary>
        private void ValidateMethodParam(List<MetaValidationResult> result, FndDataRow MethodDef, FndDataRow ParameterDef)
        {
            String methodName = (String)MethodDef.GetValue("METHOD_NAME");
            String paramName = (String)ParameterDef.GetValue("PARAMETER_NAME");

            ValidateAlphanumericChars(result, methodName, "Parameter Name", paramName, false, true, true);

            String queryStmt = (String)MethodDef.GetValue("PLSQL_BLOCK");

            if (queryStmt != null && (queryStmt.Length > 0) && (queryStmt.ToLower().IndexOf(paramName.ToLower()) < 0))
            {
                addResult(result, string.Format("Parameter '{0}' of '{1}' does not have bind variable in the Query Statement", paramName, methodName),
                           ValidationType.ERROR);
            }
        }

        /// <summary>
        /// Underscores are allowed; lowercase only raises a warning, so "batch_size" still returns
        /// true.
        /// </summary>
        private void ValidateAppParam(List<MetaValidationResult> result, FndDataRow appParam)
        {
            String paramName = (String)appParam.GetValue("PARAMETER");

            ValidateAlphanumericChars(result, null, "App Parameter", paramName, false, true, true);
        }

        /// <summary>
        /// A missing entity is an error, but the schedule format is still checked, using the rule's
        /// own ENTITY name in messages.
        /// </summary>
        private void ValidateSyncRule(List<MetaValidationResult> result, FndDataRow syncRule, FndDataRow entityDef)
        {
            String ownerQry = (String)syncRule.GetValue("OWNERSHIP_QUERY");
            String entityName = (String)syncRule.GetValue("ENTITY");
            String syncSchedule = (String)syncRule.GetValue("DEFAULT_SCHEDULE");

            if (entityDef==null)
            {
                addResult(result, string.Format("Cannot find matching entity for sync rule!"), ValidationType.ERROR);
            }

            string deliveryMethod = (string)syncRule.GetValue("DELIVERY_METHOD");
            // Writing the literal first lets a null DELIVERY_METHOD compare false instead of
            // throwing. PushAndBatch needs a non-empty TABLE_NAME.
            if (entityDef != null && "PushAndBatch".Equals(deliveryMethod))
            {
                string tableName = (String)entityDef.GetValue("TABLE_NAME");
                if (tableName == null || (tableName != null && tableName.Length <= 0))
                {
                    addResult(result, string.Format("Missing table name meta in entity '{0}'. Table name is mandatory for PushAndBatch delivery type", entityName),
                        ValidationType.ERROR);
                }
            }

            if (syncSchedule != null && syncSchedule.Trim().Length > 0)
            {
                bool schedFormatCorrect = true;

                // Each time takes one or two hour digits with the first being 0 to 2, then minutes
                // 00 to 59. The patterns have no anchors, so text after a valid schedule does not
                // cause a failure.
                String dailyPattern = "DAILY\\sAT\\s[0-2]?[0-9]:[0-5][0-9]";
                // Days are separated by ';'. The (?!\1) lookahead only stops the first listed day
                // from coming back: "WEEKLY ON MON;TUE AT 08:00" matches and "WEEKLY ON MON;MON AT
                // 08:00" does not, while a repeat of a later day is not caught.
                String weeklyPattern = "WEEKLY\\sON\\s(MON|TUE|WED|THU|FRI|SAT|SUN)(;(?!\\1)(MON|TUE|WED|THU|FRI|SAT|SUN))*\\sAT\\s[0-2]?[0-9]:[0-5][0-9]";
                String monthlyPattern = "MONTHLY\\sON\\sDAY\\s[0-3][0-9]\\sAT\\s[0-2]?[0-9]:[0-5][0-9]";
                String everyPattern = "EVERY\\s[0-2]?[0-9]:[0-5][0-9]";

                // The prefix picks the single pattern to try. A schedule starting with none of the
                // four prefixes leaves schedFormatCorrect true, so it is not flagged. For example,
                // "EVERY 01:30" passes.
                if (syncSchedule.StartsWith("EVERY "))
                {
                    Match everyMatch = new Regex(everyPattern).Match(syncSchedule);
                    if (!everyMatch.Success)
                        schedFormatCorrect = false;
                }
                else if (syncSchedule.StartsWith("DAILY AT"))
                {
                    Match dailyMatch = new Regex(dailyPattern).Match(syncSchedule);
                    if (!dailyMatch.Success)
                        schedFormatCorrect = false;
                }
                else if (syncSchedule.StartsWith("WEEKLY ON"))
                {
                    Match weeklyMatch = new Regex(weeklyPattern).Match(syncSchedule);
                    if (!weeklyMatch.Success)
                        schedFormatCorrect = false;
                }
                else if (syncSchedule.StartsWith("MONTHLY ON DAY"))
                {
                    Match monthlyMatch = new Regex(monthlyPattern).Match(syncSchedule);
                    if (!monthlyMatch.Success)
                        schedFormatCorrect = false;
                }

                // A bad schedule is only a warning, so it cannot by itself mark the app as failed
                // beyond raising the exception.
                if (!schedFormatCorrect)
                {
                    addResult(result, string.Format("Invalid default sync schedule format '{0}' in entity '{1}'", syncSchedule, entityName),
                        ValidationType.WARNING);
                }
            }
        }

        /// <summary>
        /// Returns whether row keys are enabled for the LU. The result bind starts as "False"; a
        /// null or empty output gives false, and otherwise the PL/SQL's 'TRUE' or 'FALSE' text goes
        /// to bool.Parse.
        /// </summary>
        private bool ValidateRowKey(String lu)
        {
            ServerBlock rowKeyValidateBlock = new ServerBlock("ValidateRowKey");
            string result = bool.FalseString;

            rowKeyValidateBlock.BlockSource = CheckRowKey;
            rowKeyValidateBlock.SetBindVariable("lu", lu);
            rowKeyValidateBlock.SetBindVariable("result", result);

            // The executed call is returned as ServerBase, and the output variable is read from
            // that returned block.
            rowKeyValidateBlock = ExecuteServerCall(rowKeyValidateBlock) as ServerBlock;
            rowKeyValidateBlock.GetBindVariable("result", out result);

            if (result == null || result.Length <= 0)
            {
                return false;
            }
            return bool.Parse(result);
        }

        /******************
         * METHOD PRIVATE
         * ****************/

        private bool ValidateAlphanumericChars(List<MetaValidationResult> result, String parentObject, String objectName, String inValue, bool spaceAllowed, bool underscoreAllowed, bool checkUppercase)
        {
            // Spaces and underscores are stripped first when allowed, and the remaining text is
            // tested. With underscores allowed and case checked, "Order_No" becomes "OrderNo": it
            // raises a lowercase warning but still returns true. A null value, or any character
            // that is not a letter or digit, records an error and returns false.
            if (inValue != null)
            {
                String temp = inValue;
                if (spaceAllowed)
                {
                    temp = temp.Replace(" ", string.Empty);
                }
                if (underscoreAllowed)
                {
                    temp = temp.Replace("_", string.Empty);
                }

                if (checkUppercase)
                {
                    Regex uppclaseRegex = new Regex("^[A-Z0-9]*$");
                    // The anchored regex either matches the whole string or yields an empty match.
                    // Comparing that match with temp therefore detects any character outside A-Z
                    // and 0-9, while an empty temp passes.
                    String isUpwardString = uppclaseRegex.Match(temp).ToString();
                    if (!isUpwardString.Equals(temp))
                    {
                        addResult(result, string.Format("{0} '{1}' of '{2}' has lowercase characters.", objectName, inValue, parentObject),
                        ValidationType.WARNING);
                    }
                }

                // All() is true on an empty string, so "" or "___" with underscores allowed
                // passes. Char.IsLetterOrDigit accepts non-ASCII letters too, such as 'é'.
                if (!temp.All(Char.IsLetterOrDigit))
                {
                    if (parentObject != null)
                    {
                        addResult(result, string.Format("{0} '{1}' of the '{2}' only allow alphanumeric characters.", objectName, inValue, parentObject),
                        ValidationType.ERROR);
                        return false;
                    }
                    else
                    {
                        addResult(result, string.Format("{0} '{1}' of '{2}' only allow alphanumeric characters.", objectName, inValue, parentObject),
                            ValidationType.ERROR);
                        return false;
                    }
                }
            }
            else
            {
                addResult(result, string.Format("Cannot find '{0}' of the '{1} in the meta", objectName, parentObject), ValidationType.ERROR);
                return false;
            }

            return true;
        }

        /******************
         * SERVER METHODS 
         * ****************/

        private ServerCommandCollection ExecuteServerCommands(ServerCommandCollection serverCommandCollection)
        {
            // The Resource is used when set; otherwise the CustomerServer. With neither set, every
            // server-backed check ends the whole validation with a CloudAppException.
            if (customerRes != null)
            {
                return customerRes.ExecuteServerCommands(serverCommandCollection);
            }
            else if (customerServer != null)
            {
                return customerServer.ExecuteServerCommands(serverCommandCollection);
            }
            else
            {
                throw new CloudAppException(CloudAppException.ErrorType.EXCEPTION, "Either 'Customer Server' or 'Custom Resource' does not exist");
            }
        }

        private ServerBase ExecuteServerCall(ServerBase call)
        {
            // Follows the same precedence as ExecuteServerCommands; the CustomerServer overload
            // gets null as its second argument.
            if (customerRes != null)
            {
                return customerRes.ExecuteServerCall(call);
            }
            else if (customerServer != null)
            {
                return customerServer.ExecuteServerCall(call, null);
            }
            else
            {
                throw new CloudAppException(CloudAppException.ErrorType.EXCEPTION, "Either 'Customer Server' or 'Custom Resource' does not exist");
            }
        }

        private void addResult(List<MetaValidationResult> result, String message, ValidationType type)
        {
            // Every finding goes through here, so the list keeps the order in which the checks
            // ran.
            result.Add(new MetaValidationResult(message, type));
        }

        /******************
         * HELPER METHODS 
         * ****************/

        private FndDataRow GetEntity(FndDataTable entities, String entityName)
        {
            // Returns the first row whose ENTITY equals the name exactly, or null. Every row
            // reached during the scan must have a non-null ENTITY, because Equals is called on it.
            foreach (FndDataRow entity in entities)
            {
                if(((String)entity.GetValue("ENTITY")).Equals(entityName))
                {
                    return entity;
                }
            }

            return null;
        }

    }
}
