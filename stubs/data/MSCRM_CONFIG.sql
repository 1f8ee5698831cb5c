-- MSCRM_CONFIG, the CRM deployment's configuration database (only what the report reads).
CREATE TABLE Organization (Id TEXT, UniqueName TEXT, FriendlyName TEXT, DatabaseName TEXT, SqlServerName TEXT,
    SrsUrl TEXT, State INTEGER, ConnectionString TEXT);
INSERT INTO Organization VALUES ('5d4e2b7c-31a6-4f0e-9c1b-0a8e6f2d9b11', 'Contoso', 'Contoso Ltd', 'Contoso_MSCRM',
    'CRMSQL01', 'http://crmsql01/ReportServer', 1,
    'Provider=SQLOLEDB;Data Source=127.0.0.1,1433;Initial Catalog=Contoso_MSCRM;User ID=crmreport;Password=CrmReport2011');

CREATE TABLE Server (Id TEXT, Name TEXT, FullName TEXT, Roles INTEGER, State INTEGER, Version TEXT);
INSERT INTO Server VALUES ('8a0f3c52-6b1d-4e27-a9c4-2f7d1e5b3c60', 'CRMAPP01', 'crmapp01.contoso.local', 1073741823, 1, '5.0.9690.1992');

CREATE TABLE DeploymentProperties (Id TEXT, ColumnName TEXT, BitColumn INTEGER, IntColumn INTEGER, NVarCharColumn TEXT);
INSERT INTO DeploymentProperties VALUES ('0b6f1c0e-1d2a-4c5e-8f70-1a2b3c4d5e61', 'ADRootDomainScope', NULL, NULL, 'DC=contoso,DC=local');
INSERT INTO DeploymentProperties VALUES ('0b6f1c0e-1d2a-4c5e-8f70-1a2b3c4d5e62', 'AggregateQueryRecordLimit', NULL, 50000, NULL);
INSERT INTO DeploymentProperties VALUES ('0b6f1c0e-1d2a-4c5e-8f70-1a2b3c4d5e63', 'AutomaticallyInstallDatabaseUpdates', 1, NULL, NULL);

CREATE TABLE ConfigSettings (Id TEXT, AsyncItemsInMemoryHigh INTEGER, AsyncItemsInMemoryLow INTEGER, AsyncSelectInterval INTEGER);
INSERT INTO ConfigSettings VALUES ('6c2e8f41-7a3b-4d19-b5e0-3c9a1f2e4d70', 2000, 1000, 5);
