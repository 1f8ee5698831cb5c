-- master database of the SQL Server stand-in: the server's logins, and the values that answer
-- @@ variables, SERVERPROPERTY(...) and sp_configure.
CREATE TABLE logins (name TEXT PRIMARY KEY, password TEXT);
INSERT INTO logins VALUES ('crmreport', 'CrmReport2011');

CREATE TABLE server_variables (name TEXT PRIMARY KEY, value TEXT);
INSERT INTO server_variables VALUES ('SERVERNAME', 'CRMSQL01');
INSERT INTO server_variables VALUES ('LANGUAGE', 'us_english');

CREATE TABLE server_properties (name TEXT PRIMARY KEY, value TEXT);
INSERT INTO server_properties VALUES ('Collation', 'Latin1_General_CI_AI');
INSERT INTO server_properties VALUES ('ProductVersion', '10.50.1600.1');
INSERT INTO server_properties VALUES ('ProductLevel', 'RTM');
INSERT INTO server_properties VALUES ('IsClustered', 0);

CREATE TABLE configurations (name TEXT PRIMARY KEY, minimum INTEGER, maximum INTEGER, config_value INTEGER, run_value INTEGER);
INSERT INTO configurations VALUES ('max degree of parallelism', 0, 64, 8, 4);
INSERT INTO configurations VALUES ('max server memory (MB)', 16, 2147483647, 4096, 4096);
