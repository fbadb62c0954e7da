-- Stand-in for the Weltador.Fnd ERP access provider: the ERP application server's data, in its plainest
-- form, as a PostgreSQL database (weltador_erp). Load it with load-erp-seed.sh (or, once the roles exist,
-- psql -v ON_ERROR_STOP=1 -d weltador_erp -f erp-seed.sql as a superuser). Each section drops and
-- creates its own objects, so the file can be loaded again.
--
-- The ERP users are PostgreSQL login roles named after the ERP user in lower case (ALAIN -> alain),
-- members of the group role erp_users; grant what ERP users may use to erp_users.
-- ERP packages are schemas, their methods functions; &AO. (the app owner prefix) is dropped by the
-- access provider, so ERP objects live in the schema public or in a package schema.

SET client_min_messages = warning;

-- Oracle idioms the ERP's SQL uses ---------------------------------------------------------------------

DROP TABLE IF EXISTS dual CASCADE;
CREATE TABLE dual (dummy varchar(1) NOT NULL);
INSERT INTO dual VALUES ('X');
GRANT SELECT ON dual TO erp_users;

CREATE OR REPLACE FUNCTION nvl(value_ anycompatible, default_ anycompatible) RETURNS anycompatible
   LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce(value_, default_) $$;

CREATE OR REPLACE FUNCTION sysdate() RETURNS timestamp(0)
   LANGUAGE sql STABLE AS $$ SELECT localtimestamp(0) $$;

CREATE OR REPLACE FUNCTION decode(expr_ anyelement, search1_ anyelement, result1_ anycompatible)
   RETURNS anycompatible LANGUAGE sql IMMUTABLE AS
   $$ SELECT CASE WHEN expr_ IS NOT DISTINCT FROM search1_ THEN result1_ END $$;

CREATE OR REPLACE FUNCTION decode(expr_ anyelement, search1_ anyelement, result1_ anycompatible,
   default_ anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS
   $$ SELECT CASE WHEN expr_ IS NOT DISTINCT FROM search1_ THEN result1_ ELSE default_ END $$;

CREATE OR REPLACE FUNCTION decode(expr_ anyelement, search1_ anyelement, result1_ anycompatible,
   search2_ anyelement, result2_ anycompatible) RETURNS anycompatible LANGUAGE sql IMMUTABLE AS
   $$ SELECT CASE WHEN expr_ IS NOT DISTINCT FROM search1_ THEN result1_
                  WHEN expr_ IS NOT DISTINCT FROM search2_ THEN result2_ END $$;

CREATE OR REPLACE FUNCTION decode(expr_ anyelement, search1_ anyelement, result1_ anycompatible,
   search2_ anyelement, result2_ anycompatible, default_ anycompatible) RETURNS anycompatible
   LANGUAGE sql IMMUTABLE AS
   $$ SELECT CASE WHEN expr_ IS NOT DISTINCT FROM search1_ THEN result1_
                  WHEN expr_ IS NOT DISTINCT FROM search2_ THEN result2_ ELSE default_ END $$;

-- Users ------------------------------------------------------------------------------------------------

-- The ERP keeps an LU's data in a table <NAME>_TAB and shows it through the view <NAME>.
DROP TABLE IF EXISTS fnd_user_tab CASCADE;
CREATE TABLE fnd_user_tab (
   identity    varchar(30)  PRIMARY KEY,
   description varchar(200),
   active      varchar(5)   NOT NULL DEFAULT 'TRUE' CHECK (active IN ('TRUE', 'FALSE'))
);
INSERT INTO fnd_user_tab (identity, description, active) VALUES
   ('ALAIN', 'Alain Dufresne', 'TRUE'),
   ('SARAH', 'Sarah Lindqvist', 'TRUE'),
   ('IFSMOBILITY', 'Touch Apps Server', 'TRUE');

DROP VIEW IF EXISTS fnd_user CASCADE;
CREATE VIEW fnd_user AS
   SELECT identity, description, active FROM fnd_user_tab;
GRANT SELECT ON fnd_user TO erp_users;

-- The system privileges granted to users (read through Security_SYS only).
DROP TABLE IF EXISTS fnd_user_system_privilege_tab CASCADE;
CREATE TABLE fnd_user_system_privilege_tab (
   identity  varchar(30) NOT NULL REFERENCES fnd_user_tab (identity),
   privilege varchar(30) NOT NULL,
   PRIMARY KEY (identity, privilege)
);
INSERT INTO fnd_user_system_privilege_tab (identity, privilege) VALUES ('ALAIN', 'ADMINISTRATOR');

-- Fnd_Session_API ----------------------------------------------------------------------------------------

DROP SCHEMA IF EXISTS fnd_session_api CASCADE;
CREATE SCHEMA fnd_session_api;
GRANT USAGE ON SCHEMA fnd_session_api TO erp_users;

-- The ERP user of the session (the login role, in upper case).
CREATE FUNCTION fnd_session_api.get_fnd_user() RETURNS varchar
   LANGUAGE sql STABLE AS $$ SELECT upper(session_user::text)::varchar $$;
REVOKE ALL ON FUNCTION fnd_session_api.get_fnd_user() FROM PUBLIC;
GRANT EXECUTE ON FUNCTION fnd_session_api.get_fnd_user() TO erp_users;

-- Security_SYS -------------------------------------------------------------------------------------------

DROP SCHEMA IF EXISTS security_sys CASCADE;
CREATE SCHEMA security_sys;
GRANT USAGE ON SCHEMA security_sys TO erp_users;

-- 'TRUE' when the session's ERP user has the system privilege, else 'FALSE'.
CREATE FUNCTION security_sys.has_system_privilege(privilege_ text) RETURNS varchar
   LANGUAGE sql STABLE SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   SELECT CASE WHEN EXISTS (SELECT 1 FROM fnd_user_system_privilege_tab p
                            WHERE p.identity = upper(session_user::text) AND p.privilege = upper(privilege_))
               THEN 'TRUE' ELSE 'FALSE' END::varchar
$$;
REVOKE ALL ON FUNCTION security_sys.has_system_privilege(text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION security_sys.has_system_privilege(text) TO erp_users;

-- Dictionary_SYS: the ERP's data dictionary ------------------------------------------------------------
-- Logical units (LU) and the views showing them are registered here; view and table columns and
-- package methods are read from PostgreSQL's catalog.

DROP TABLE IF EXISTS dictionary_sys_lu CASCADE;
CREATE TABLE dictionary_sys_lu (
   lu_name           varchar(30) PRIMARY KEY,
   logical_unit_type varchar(20) NOT NULL DEFAULT 'Entity',  -- Entity, Enumeration, ...
   rowkey_enabled    varchar(5)  NOT NULL DEFAULT 'FALSE' CHECK (rowkey_enabled IN ('TRUE', 'FALSE'))
);
INSERT INTO dictionary_sys_lu (lu_name, logical_unit_type) VALUES ('FndUser', 'Entity');
GRANT SELECT ON dictionary_sys_lu TO erp_users;

DROP TABLE IF EXISTS dictionary_sys_view CASCADE;
CREATE TABLE dictionary_sys_view (
   view_name varchar(30) PRIMARY KEY,
   lu_name   varchar(30) NOT NULL REFERENCES dictionary_sys_lu (lu_name)
);
INSERT INTO dictionary_sys_view (view_name, lu_name) VALUES ('FND_USER', 'FndUser');
GRANT SELECT ON dictionary_sys_view TO erp_users;

-- The enumeration (an LU of type Enumeration) that a view column takes its values from.
DROP TABLE IF EXISTS dictionary_sys_view_column_enum CASCADE;
CREATE TABLE dictionary_sys_view_column_enum (
   view_name   varchar(30) NOT NULL,
   column_name varchar(30) NOT NULL,
   enumeration varchar(30) NOT NULL,
   PRIMARY KEY (view_name, column_name)
);
GRANT SELECT ON dictionary_sys_view_column_enum TO erp_users;

DROP VIEW IF EXISTS dictionary_sys_view_column CASCADE;
CREATE VIEW dictionary_sys_view_column AS
   SELECT v.view_name,
          upper(a.attname)::varchar AS column_name,
          (CASE WHEN t.typcategory = 'N' THEN 'NUMBER'
                WHEN t.typcategory = 'D' THEN 'DATE'
                WHEN t.typname = 'bytea' THEN 'BLOB'
                ELSE 'VARCHAR2' END)::varchar AS column_datatype,
          upper(a.attname)::varchar AS table_column_name,
          e.enumeration,
          NULL::varchar AS column_reference,
          NULL::varchar AS type_flag,
          NULL::varchar AS insert_flag
   FROM dictionary_sys_view v
   JOIN pg_class c ON upper(c.relname) = v.view_name AND c.relkind IN ('v', 'm', 'r')
   JOIN pg_namespace n ON n.oid = c.relnamespace AND n.nspname = 'public'
   JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
   JOIN pg_type t ON t.oid = a.atttypid
   LEFT JOIN dictionary_sys_view_column_enum e ON e.view_name = v.view_name AND e.column_name = upper(a.attname);
GRANT SELECT ON dictionary_sys_view_column TO erp_users;

DROP VIEW IF EXISTS dictionary_sys_tab_columns CASCADE;
CREATE VIEW dictionary_sys_tab_columns AS
   SELECT upper(c.relname)::varchar AS table_name, upper(a.attname)::varchar AS column_name
   FROM pg_class c
   JOIN pg_namespace n ON n.oid = c.relnamespace AND n.nspname = 'public'
   JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
   WHERE c.relkind IN ('r', 'p');
GRANT SELECT ON dictionary_sys_tab_columns TO erp_users;

-- Package methods: PostgreSQL functions of the package schemas, named in the ERP's Mixed_Case.
DROP VIEW IF EXISTS dictionary_sys_method CASCADE;
CREATE VIEW dictionary_sys_method AS
   SELECT DISTINCT upper(n.nspname)::varchar AS package_name, initcap(p.proname)::varchar AS method_name
   FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
   WHERE n.nspname NOT IN ('pg_catalog', 'information_schema', 'public') AND n.nspname NOT LIKE 'pg\_%';
GRANT SELECT ON dictionary_sys_method TO erp_users;

-- Database_SYS -------------------------------------------------------------------------------------------

DROP SCHEMA IF EXISTS database_sys CASCADE;
CREATE SCHEMA database_sys;
GRANT USAGE ON SCHEMA database_sys TO erp_users;

-- Whether the LU's records carry a row key.
CREATE FUNCTION database_sys.is_rowkey_enabled__(lu_name_ text) RETURNS boolean
   LANGUAGE sql STABLE AS
   $$ SELECT coalesce((SELECT rowkey_enabled = 'TRUE' FROM dictionary_sys_lu WHERE lu_name = lu_name_), false) $$;
REVOKE ALL ON FUNCTION database_sys.is_rowkey_enabled__(text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION database_sys.is_rowkey_enabled__(text) TO erp_users;

-- CustomerServer -------------------------------------------------------------------------------------------
-- What the Touch Apps Server's CustomerServer (007) asks the ERP: the installed modules (components) with
-- their versions, the installed languages, and whether the session's user is granted a view, a method or
-- an activity.

-- Installed modules; VERSION is <major.minor.patch>, followed by -(CPS: Core <n>) when a core patch set is
-- applied. FNDBAS (the foundation) tells the applications version: 4.1.0 = APPS75, 5.0.0 = APPS8, 6.0.0 = APPS9.
DROP TABLE IF EXISTS module_tab CASCADE;
CREATE TABLE module_tab (
   module  varchar(6)  PRIMARY KEY,
   name    varchar(50) NOT NULL,
   version varchar(50) NOT NULL
);
INSERT INTO module_tab (module, name, version) VALUES
   ('FNDBAS', 'Foundation', '6.0.0-(CPS: Core 3)'),
   ('FNDMOB', 'Mobile Framework', '3.0.0'),
   ('ENTERP', 'Enterprise', '6.0.0');

DROP VIEW IF EXISTS module CASCADE;
CREATE VIEW module AS
   SELECT module, name, version FROM module_tab;
GRANT SELECT ON module TO erp_users;

-- Installed languages (the ERP's language codes: ISO language, or language-territory).
DROP TABLE IF EXISTS language_code_tab CASCADE;
CREATE TABLE language_code_tab (
   lang_code   varchar(5)  PRIMARY KEY,
   description varchar(50) NOT NULL
);
INSERT INTO language_code_tab (lang_code, description) VALUES
   ('en', 'English'),
   ('de', 'German'),
   ('sv', 'Swedish');

DROP VIEW IF EXISTS language_code CASCADE;
CREATE VIEW language_code AS
   SELECT lang_code, description FROM language_code_tab;
GRANT SELECT ON language_code TO erp_users;

-- Activities granted to users (views and methods are granted as PostgreSQL privileges).
DROP TABLE IF EXISTS fnd_user_activity_tab CASCADE;
CREATE TABLE fnd_user_activity_tab (
   identity varchar(30)  NOT NULL REFERENCES fnd_user_tab (identity),
   activity varchar(100) NOT NULL,
   PRIMARY KEY (identity, activity)
);
INSERT INTO fnd_user_activity_tab (identity, activity) VALUES ('ALAIN', 'ManageMobileApplication');

-- 'TRUE' when the session's ERP user may select from the view, else 'FALSE'.
CREATE OR REPLACE FUNCTION security_sys.is_view_available(view_name_ text) RETURNS varchar
   LANGUAGE sql STABLE AS
$$
   SELECT CASE WHEN EXISTS (SELECT 1 FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace
                            WHERE n.nspname = 'public' AND c.relname = lower(view_name_)
                              AND c.relkind IN ('v', 'm', 'r')
                              AND has_table_privilege(session_user, c.oid, 'SELECT'))
               THEN 'TRUE' ELSE 'FALSE' END::varchar
$$;
REVOKE ALL ON FUNCTION security_sys.is_view_available(text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION security_sys.is_view_available(text) TO erp_users;

-- 'TRUE' when the session's ERP user may call the method (Package.Method), else 'FALSE'.
CREATE OR REPLACE FUNCTION security_sys.is_method_available(method_name_ text) RETURNS varchar
   LANGUAGE sql STABLE AS
$$
   SELECT CASE WHEN EXISTS (SELECT 1 FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
                            WHERE n.nspname = lower(split_part(method_name_, '.', 1))
                              AND p.proname = lower(split_part(method_name_, '.', 2))
                              AND has_schema_privilege(session_user, n.oid, 'USAGE')
                              AND has_function_privilege(session_user, p.oid, 'EXECUTE'))
               THEN 'TRUE' ELSE 'FALSE' END::varchar
$$;
REVOKE ALL ON FUNCTION security_sys.is_method_available(text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION security_sys.is_method_available(text) TO erp_users;

-- 'TRUE' when the session's ERP user is granted the activity, else 'FALSE'.
CREATE OR REPLACE FUNCTION security_sys.is_activity_available(activity_name_ text) RETURNS varchar
   LANGUAGE sql STABLE SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   SELECT CASE WHEN EXISTS (SELECT 1 FROM fnd_user_activity_tab a
                            WHERE a.identity = upper(session_user::text) AND upper(a.activity) = upper(activity_name_))
               THEN 'TRUE' ELSE 'FALSE' END::varchar
$$;
REVOKE ALL ON FUNCTION security_sys.is_activity_available(text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION security_sys.is_activity_available(text) TO erp_users;

-- OnPremiseUplink -------------------------------------------------------------------------------------------
-- What the Touch Apps Server's OnPremiseUplink (008) asks the ERP besides sign-in (a login and a select from
-- dual), the modules, the languages and the grants above: UplinkServices.RegisterUplinkURL tells the ERP the
-- downlink URL of the server registered for a system, and the token with which the ERP authorizes its calls
-- to it. The ERP keeps one registration per system; a new one replaces the old.
DROP TABLE IF EXISTS uplink_registration_tab CASCADE;
CREATE TABLE uplink_registration_tab (
   system_id              varchar(100) PRIMARY KEY,
   token                  varchar(100) NOT NULL,
   push_url               varchar(2000),
   use_downlink_interface varchar(5)   NOT NULL CHECK (use_downlink_interface IN ('TRUE', 'FALSE')),
   registered_by          varchar(30)  NOT NULL,
   registered             timestamp(0) NOT NULL
);

DROP SCHEMA IF EXISTS uplinkservices CASCADE;
CREATE SCHEMA uplinkservices;
GRANT USAGE ON SCHEMA uplinkservices TO erp_users;

CREATE FUNCTION uplinkservices.registeruplinkurl(system_id text, token text, push_u_r_l text,
   use_downlink_interface text) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   INSERT INTO uplink_registration_tab (system_id, token, push_url, use_downlink_interface, registered_by, registered)
   VALUES (system_id, token, push_u_r_l, upper(coalesce(use_downlink_interface, 'FALSE')), upper(session_user::text),
           localtimestamp(0))
   ON CONFLICT ON CONSTRAINT uplink_registration_tab_pkey DO UPDATE
      SET token = excluded.token, push_url = excluded.push_url,
          use_downlink_interface = excluded.use_downlink_interface,
          registered_by = excluded.registered_by, registered = excluded.registered
$$;
REVOKE ALL ON FUNCTION uplinkservices.registeruplinkurl(text, text, text, text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION uplinkservices.registeruplinkurl(text, text, text, text) TO erp_users;

-- ExampleApp ------------------------------------------------------------------------------------------------
-- The ERP objects of the tests' example app (tests/ExampleApp): the LU ExampleOrder, shown by the view
-- EXAMPLE_ORDER (OBJID/OBJVERSION as the ERP gives them: the record's key and its version), written through
-- the package Example_Order_API with the ERP's New__/Modify__/Remove__ (info, objid, objversion, attr, action;
-- attr holds NAME<US>VALUE<RS> pairs; PREPARE fills the defaults, CHECK only checks, DO writes).
DROP SCHEMA IF EXISTS example_order_api CASCADE;
DROP TABLE IF EXISTS example_order_tab CASCADE;
CREATE TABLE example_order_tab (
   order_no    integer      PRIMARY KEY,
   description varchar(100) NOT NULL,
   quantity    integer      NOT NULL,
   rowversion  integer      NOT NULL DEFAULT 1
);
CREATE VIEW example_order AS
   SELECT order_no, description, quantity, order_no::text AS objid, rowversion::text AS objversion
   FROM example_order_tab;
GRANT SELECT ON example_order TO erp_users;
INSERT INTO example_order_tab (order_no, description, quantity)
   SELECT n, 'Example order ' || n, n * 10 FROM generate_series(1, 12) AS n;

CREATE SCHEMA example_order_api;
GRANT USAGE ON SCHEMA example_order_api TO erp_users;

-- The value of the attribute name_ in attr_ (the last one given), else null.
CREATE FUNCTION example_order_api.get_value(attr_ text, name_ text) RETURNS text
   LANGUAGE sql IMMUTABLE AS
$$
   SELECT split_part(item, chr(31), 2)
   FROM unnest(string_to_array(attr_, chr(30))) WITH ORDINALITY AS t(item, position)
   WHERE split_part(item, chr(31), 1) = upper(name_)
   ORDER BY position DESC LIMIT 1
$$;

CREATE FUNCTION example_order_api.new__(INOUT info_ text, INOUT objid_ text, INOUT objversion_ text,
   INOUT attr_ text, INOUT action_ text)
   LANGUAGE plpgsql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
DECLARE
   order_no_ integer;
BEGIN
   info_ := '';
   IF action_ = 'PREPARE' THEN
      attr_ := 'ORDER_NO' || chr(31) || (SELECT coalesce(max(order_no), 0) + 1 FROM example_order_tab) || chr(30)
               || 'QUANTITY' || chr(31) || '1' || chr(30);
      RETURN;
   END IF;
   order_no_ := example_order_api.get_value(attr_, 'ORDER_NO')::integer;
   IF action_ = 'DO' THEN
      INSERT INTO example_order_tab (order_no, description, quantity)
      VALUES (order_no_, example_order_api.get_value(attr_, 'DESCRIPTION'),
              example_order_api.get_value(attr_, 'QUANTITY')::integer);
      objid_ := order_no_::text;
      objversion_ := '1';
   END IF;
END
$$;

CREATE FUNCTION example_order_api.modify__(INOUT info_ text, INOUT objid_ text, INOUT objversion_ text,
   INOUT attr_ text, INOUT action_ text)
   LANGUAGE plpgsql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
DECLARE
   record_ example_order_tab%ROWTYPE;
BEGIN
   info_ := '';
   SELECT * INTO record_ FROM example_order_tab WHERE order_no::text = objid_ FOR UPDATE;
   IF NOT FOUND THEN
      RAISE EXCEPTION 'The example order % does not exist.', objid_;
   END IF;
   IF record_.rowversion::text <> objversion_ THEN
      RAISE EXCEPTION 'The example order % has been changed by another user.', objid_;
   END IF;
   IF action_ = 'DO' THEN
      UPDATE example_order_tab
         SET description = coalesce(example_order_api.get_value(attr_, 'DESCRIPTION'), description),
             quantity = coalesce(example_order_api.get_value(attr_, 'QUANTITY')::integer, quantity),
             rowversion = rowversion + 1
       WHERE order_no = record_.order_no
      RETURNING rowversion::text INTO objversion_;
   END IF;
END
$$;

CREATE FUNCTION example_order_api.remove__(INOUT info_ text, INOUT objid_ text, INOUT objversion_ text,
   INOUT action_ text)
   LANGUAGE plpgsql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
BEGIN
   info_ := '';
   IF action_ = 'DO' THEN
      DELETE FROM example_order_tab WHERE order_no::text = objid_ AND rowversion::text = objversion_;
      IF NOT FOUND THEN
         RAISE EXCEPTION 'The example order % does not exist or has been changed by another user.', objid_;
      END IF;
   END IF;
END
$$;
REVOKE ALL ON ALL FUNCTIONS IN SCHEMA example_order_api FROM PUBLIC;
GRANT EXECUTE ON ALL FUNCTIONS IN SCHEMA example_order_api TO erp_users;

-- ManageDeviceApp (push registration) --------------------------------------------------------------------
-- What the Touch Apps Server's PushRegistry resource (013) tells the ERP when an app on a device turns push
-- notifications on or off: the tag under which the server registered the device at the notification hub,
-- with which the ERP's events address the user's device (PushNotification resource, Tag). The ERP keeps one
-- row per user, device and app; the user is the session's ERP user.
-- (A section for stubs/Weltador.Fnd/erp-seed.sql; BaseResources.Tests loads it while the seed lacks it.)
DROP TABLE IF EXISTS mobile_push_registration_tab CASCADE;
CREATE TABLE mobile_push_registration_tab (
   user_id     varchar(30)   NOT NULL,
   device_id   varchar(200)  NOT NULL,
   app_name    varchar(100)  NOT NULL,
   app_version varchar(20)   NOT NULL,
   tag         varchar(100),
   valid_to    timestamp(0),
   enabled     varchar(5)    NOT NULL CHECK (enabled IN ('TRUE', 'FALSE')),
   changed     timestamp(0)  NOT NULL,
   PRIMARY KEY (user_id, device_id, app_name)
);

CREATE SCHEMA IF NOT EXISTS managedeviceapp;
GRANT USAGE ON SCHEMA managedeviceapp TO erp_users;

CREATE OR REPLACE FUNCTION managedeviceapp.enablepushnotifications(device_id text, app_name text, app_version text,
   tag text DEFAULT NULL, valid_to timestamp DEFAULT NULL) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   INSERT INTO mobile_push_registration_tab (user_id, device_id, app_name, app_version, tag, valid_to, enabled, changed)
   VALUES (upper(session_user::text), device_id, app_name, app_version, tag, valid_to, 'TRUE', localtimestamp(0))
   ON CONFLICT ON CONSTRAINT mobile_push_registration_tab_pkey DO UPDATE
      SET app_version = excluded.app_version, tag = excluded.tag, valid_to = excluded.valid_to,
          enabled = 'TRUE', changed = excluded.changed
$$;
REVOKE ALL ON FUNCTION managedeviceapp.enablepushnotifications(text, text, text, text, timestamp) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION managedeviceapp.enablepushnotifications(text, text, text, text, timestamp) TO erp_users;

CREATE OR REPLACE FUNCTION managedeviceapp.disablepushnotifications(device_id text, app_name text, app_version text,
   tag text DEFAULT NULL) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   UPDATE mobile_push_registration_tab r
      SET enabled = 'FALSE', tag = NULL, valid_to = NULL, changed = localtimestamp(0)
    WHERE r.user_id = upper(session_user::text)
      AND r.device_id = disablepushnotifications.device_id
      AND r.app_name = disablepushnotifications.app_name
$$;
REVOKE ALL ON FUNCTION managedeviceapp.disablepushnotifications(text, text, text, text) FROM PUBLIC;
GRANT EXECUTE ON FUNCTION managedeviceapp.disablepushnotifications(text, text, text, text) TO erp_users;

-- ManageMobileApplication (app metadata and activation) ------------------------------------------------------
-- What the Touch Apps Server tells the ERP when an app version's metadata is deployed (013 MetaDataDeployment,
-- 002 MobileApplicationUtil and TranslationsDeployUtil, from the AppConfig page) and when an app version is
-- activated or deactivated. The ERP keeps one row per app version: its metadata record as sent, its
-- translations, and whether it is active.
CREATE TABLE mobile_application_version_tab (
   app_name          varchar(100)  NOT NULL,
   app_version       varchar(20)   NOT NULL,
   assembly_version  varchar(30),
   meta              jsonb,
   lng               text,
   trs               text,
   active            boolean       NOT NULL DEFAULT false,
   changed           timestamp(0)  NOT NULL,
   PRIMARY KEY (app_name, app_version)
);

CREATE SCHEMA IF NOT EXISTS managemobileapplication;
GRANT USAGE ON SCHEMA managemobileapplication TO erp_users;

CREATE OR REPLACE FUNCTION managemobileapplication.deployappmetadata(app_name text, app_version text,
   assembly_version text, description text DEFAULT NULL, mobile_error_handling text DEFAULT NULL,
   custom_field_enabled boolean DEFAULT NULL, use_messaging boolean DEFAULT NULL,
   allow_multiple_devices boolean DEFAULT NULL, gps_enabled boolean DEFAULT NULL,
   create_app_events boolean DEFAULT NULL, session_life numeric DEFAULT NULL,
   user_profile_enabled boolean DEFAULT NULL, use_device_auth boolean DEFAULT NULL, entities jsonb DEFAULT NULL,
   sync_rules jsonb DEFAULT NULL, methods jsonb DEFAULT NULL, params jsonb DEFAULT NULL) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   INSERT INTO mobile_application_version_tab (app_name, app_version, assembly_version, meta, changed)
   VALUES (app_name, app_version, assembly_version,
           jsonb_build_object('description', description, 'mobile_error_handling', mobile_error_handling,
              'custom_field_enabled', custom_field_enabled, 'use_messaging', use_messaging,
              'allow_multiple_devices', allow_multiple_devices, 'gps_enabled', gps_enabled,
              'create_app_events', create_app_events, 'session_life', session_life,
              'user_profile_enabled', user_profile_enabled, 'use_device_auth', use_device_auth,
              'entities', entities, 'sync_rules', sync_rules, 'methods', methods, 'params', params),
           localtimestamp(0))
   ON CONFLICT ON CONSTRAINT mobile_application_version_tab_pkey DO UPDATE
      SET assembly_version = excluded.assembly_version, meta = excluded.meta, changed = excluded.changed
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.deployapptranslations(app_name text, app_version text,
   lng text DEFAULT NULL, lng_last_modified timestamp DEFAULT NULL, trs text DEFAULT NULL,
   trs_last_modified timestamp DEFAULT NULL) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   UPDATE mobile_application_version_tab v
      SET lng = coalesce(deployapptranslations.lng, v.lng), trs = coalesce(deployapptranslations.trs, v.trs),
          changed = localtimestamp(0)
    WHERE v.app_name = deployapptranslations.app_name AND v.app_version = deployapptranslations.app_version
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.isappmetadeployed(app_name text, assembly_version text)
   RETURNS boolean
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   SELECT EXISTS (SELECT 1 FROM mobile_application_version_tab v
                   WHERE v.app_name = isappmetadeployed.app_name
                     AND v.assembly_version = isappmetadeployed.assembly_version)
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.activateappversion(app_name text, app_version text)
   RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   UPDATE mobile_application_version_tab v SET active = true, changed = localtimestamp(0)
    WHERE v.app_name = activateappversion.app_name AND v.app_version = activateappversion.app_version
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.activateappversiondev(app_name text, app_version text,
   create_app_events text DEFAULT NULL) RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   SELECT managemobileapplication.activateappversion(app_name, app_version)
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.deactivateappversion(app_name text, app_version text)
   RETURNS void
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   UPDATE mobile_application_version_tab v SET active = false, changed = localtimestamp(0)
    WHERE v.app_name = deactivateappversion.app_name AND v.app_version = deactivateappversion.app_version
$$;

CREATE OR REPLACE FUNCTION managemobileapplication.isappactive(app_name text, app_version text)
   RETURNS boolean
   LANGUAGE sql SECURITY DEFINER SET search_path = public, pg_temp AS
$$
   SELECT coalesce((SELECT v.active FROM mobile_application_version_tab v
                     WHERE v.app_name = isappactive.app_name AND v.app_version = isappactive.app_version), false)
$$;

REVOKE ALL ON ALL FUNCTIONS IN SCHEMA managemobileapplication FROM PUBLIC;
GRANT EXECUTE ON ALL FUNCTIONS IN SCHEMA managemobileapplication TO erp_users;
