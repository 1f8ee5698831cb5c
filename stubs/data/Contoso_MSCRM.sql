-- Contoso_MSCRM, the database of the Contoso organization (only what the report reads).
CREATE TABLE BuildVersion (Major INTEGER, Minor INTEGER, Build INTEGER, Revision INTEGER);
INSERT INTO BuildVersion VALUES (5, 0, 9690, 1992);

CREATE TABLE SystemUserBase (SystemUserId TEXT, DomainName TEXT, FullName TEXT);
INSERT INTO SystemUserBase VALUES ('a1000000-0000-0000-0000-000000000001', 'CONTOSO\administrator', 'Administrator');
INSERT INTO SystemUserBase VALUES ('a1000000-0000-0000-0000-000000000002', 'CONTOSO\jsmith', 'John Smith');

CREATE TABLE OrganizationBase (OrganizationId TEXT, Name TEXT, FullNameConventionCode INTEGER, PricingDecimalPrecision INTEGER,
    ShareToPreviousOwnerOnAssign INTEGER, BlockedAttachments TEXT, CurrencyDisplayOption INTEGER, TrackingPrefix TEXT,
    TrackingTokenIdBase INTEGER, TrackingTokenIdDigits INTEGER, MaximumTrackingNumber INTEGER, IgnoreInternalEmail INTEGER,
    RenderSecureIFrameForEmail INTEGER, AllowUnresolvedPartiesOnEmailSend INTEGER, MaxUploadFileSize INTEGER,
    AllowMarketingEmailExecution INTEGER, AllowAutoResponseCreation INTEGER, AllowAutoUnsubscribe INTEGER,
    AllowAutoUnsubscribeAcknowledgement INTEGER, AcknowledgementTemplateId TEXT, SchemaNamePrefix TEXT,
    ISVIntegrationCode INTEGER, IsAppMode INTEGER, TagMaxAggressiveCycles INTEGER, TagPollingPeriod INTEGER,
    EmailSendPollingPeriod INTEGER, AllowOutlookScheduledSyncs INTEGER, MinOutlookSyncInterval INTEGER,
    AllowOfflineScheduledSyncs INTEGER, MinOfflineSyncInterval INTEGER, AllowAddressBookSyncs INTEGER,
    MinAddressBookSyncInterval INTEGER);
INSERT INTO OrganizationBase VALUES ('5d4e2b7c-31a6-4f0e-9c1b-0a8e6f2d9b11', 'Contoso', 0, 2,
    0, 'ade;adp;app;asa;ashx;asmx;bat;chm;cmd;com;exe;hta;js;vbs', 1, 'CRM:;',
    0, 4, 9999, 1,
    1, 0, 5242880,
    1, 1, 0,
    0, NULL, 'new',
    3, 0, 1, 900000,
    60000, 1, 900000,
    1, 1800000, 1,
    86400000);

CREATE TABLE FilteredPluginAssembly (pluginassemblyid TEXT, name TEXT, sourcetypename TEXT, version TEXT, customizationlevel INTEGER);
INSERT INTO FilteredPluginAssembly VALUES ('b1000000-0000-0000-0000-000000000001', 'Contoso.Plugins', 'Database', '1.0.0.0', 1);
INSERT INTO FilteredPluginAssembly VALUES ('b1000000-0000-0000-0000-000000000002', 'Microsoft.Crm.ObjectModel', 'Database', '5.0.0.0', 0);

CREATE TABLE FilteredPluginType (plugintypeid TEXT, pluginassemblyid TEXT, name TEXT, isworkflowactivityname TEXT);
INSERT INTO FilteredPluginType VALUES ('c1000000-0000-0000-0000-000000000001', 'b1000000-0000-0000-0000-000000000001', 'Contoso.Plugins.AccountNumber', 'No');
INSERT INTO FilteredPluginType VALUES ('c1000000-0000-0000-0000-000000000002', 'b1000000-0000-0000-0000-000000000001', 'Contoso.Plugins.ContactAudit', 'No');
INSERT INTO FilteredPluginType VALUES ('c1000000-0000-0000-0000-000000000003', 'b1000000-0000-0000-0000-000000000002', 'Microsoft.Crm.Extensibility.InternalOperationPlugin', 'No');

CREATE TABLE FilteredSdkMessageFilter (sdkmessagefilterid TEXT, primaryobjecttypecode TEXT);
INSERT INTO FilteredSdkMessageFilter VALUES ('d1000000-0000-0000-0000-000000000001', 'account');
INSERT INTO FilteredSdkMessageFilter VALUES ('d1000000-0000-0000-0000-000000000002', 'contact');

CREATE TABLE FilteredSdkMessageProcessingStep (sdkmessageprocessingstepid TEXT, plugintypeid TEXT, sdkmessagefilterid TEXT,
    name TEXT, sdkmessageidname TEXT, stage INTEGER, modename TEXT, supporteddeploymentname TEXT);
INSERT INTO FilteredSdkMessageProcessingStep VALUES ('e1000000-0000-0000-0000-000000000001', 'c1000000-0000-0000-0000-000000000001',
    'd1000000-0000-0000-0000-000000000001', 'AccountNumber: Create of account', 'Create', 20, 'Synchronous', 'Server Only');
INSERT INTO FilteredSdkMessageProcessingStep VALUES ('e1000000-0000-0000-0000-000000000002', 'c1000000-0000-0000-0000-000000000001',
    'd1000000-0000-0000-0000-000000000001', 'AccountNumber: Update of account', 'Update', 20, 'Synchronous', 'Server Only');
INSERT INTO FilteredSdkMessageProcessingStep VALUES ('e1000000-0000-0000-0000-000000000003', 'c1000000-0000-0000-0000-000000000002',
    'd1000000-0000-0000-0000-000000000002', 'ContactAudit: Update of contact', 'Update', 40, 'Asynchronous', 'Server Only');
INSERT INTO FilteredSdkMessageProcessingStep VALUES ('e1000000-0000-0000-0000-000000000004', 'c1000000-0000-0000-0000-000000000003',
    'd1000000-0000-0000-0000-000000000001', 'Internal: Create of account', 'Create', 30, 'Synchronous', 'Server Only');
