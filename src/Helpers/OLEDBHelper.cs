using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Reads the CRM deployment's databases. The connection strings are in OLE DB form, as the
    /// CRM server keeps them; they are opened with SqlClient once the Provider keyword is taken
    /// out. Every value is read as text.
    /// </summary>
    internal static class OLEDBHelper
    {
        //=======================================================================
        #region Connections & Readers
        //=======================================================================

        /// <summary>
        /// The configuration database (MSCRM_CONFIG), from the CRM server's "configdb" value, in
        /// OLE DB form.
        /// </summary>
        public static string ConfigurationDataBaseConnection
        {
            get
            {
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
                builder.ConnectionString = RegistryHelper.ReadLocalMachineValue(Utilities.ServerRegKeyPath, "configdb");
                if (!builder.ContainsKey("Provider"))
                {
                    builder["Provider"] = "SQLOLEDB";
                }
                return builder.ConnectionString;
            }
        }

        /// <summary>
        /// Each organization's unique name and its database's connection string, from the
        /// configuration database's Organization table.
        /// </summary>
        public static IDictionary<string, string> OrganizationDatabaseConnectionString
        {
            get { return ReadPairs(ConfigurationDataBaseConnection, Utilities.SQLQ_ORGANIZATIONS); }
        }

        private static DataTable ReadTable(string connection, string query)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connection;
            builder.Remove("Provider");
            using (SqlConnection sqlConnection = new SqlConnection(builder.ConnectionString))
            {
                using (SqlDataAdapter adapter = new SqlDataAdapter(query, sqlConnection))
                {
                    DataTable dataTable = new DataTable();
                    adapter.Fill(dataTable);
                    return dataTable;
                }
            }
        }

        /// <summary>
        /// A bit becomes "1" or "0", so that only "0" reads as No; NULL becomes empty.
        /// </summary>
        private static string ToText(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The first column of each row to its second.
        /// </summary>
        private static IDictionary<string, string> ReadPairs(string connection, string query)
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            foreach (DataRow row in ReadTable(connection, query).Rows)
            {
                dc[ToText(row[0])] = ToText(row[1]);
            }
            return dc;
        }

        /// <summary>
        /// Each column name to its value, for a table holding one row of settings.
        /// </summary>
        private static IDictionary<string, string> ReadColumns(string connection, string query)
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            DataTable dataTable = ReadTable(connection, query);
            foreach (DataRow row in dataTable.Rows)
            {
                foreach (DataColumn column in dataTable.Columns)
                {
                    dc[column.ColumnName] = ToText(row[column]);
                }
            }
            return dc;
        }

        /// <summary>
        /// Each row's name (from nameColumn) to all its columns.
        /// </summary>
        private static IDictionary<string, Dictionary<string, string>> ReadGroups(string connection, string query, string nameColumn)
        {
            Dictionary<string, Dictionary<string, string>> collection = new Dictionary<string, Dictionary<string, string>>();
            DataTable dataTable = ReadTable(connection, query);
            foreach (DataRow row in dataTable.Rows)
            {
                Dictionary<string, string> dc = new Dictionary<string, string>();
                foreach (DataColumn column in dataTable.Columns)
                {
                    dc.Add(column.ColumnName, ToText(row[column]));
                }
                collection[ToText(row[nameColumn])] = dc;
            }
            return collection;
        }

        public static string DBReadOne(string connection, string query)
        {
            return DBReadOne(connection, query, 0);
        }

        /// <summary>
        /// The given column of the first row, as text.
        /// </summary>
        public static string DBReadOne(string connection, string query, int column)
        {
            return ToText(ReadTable(connection, query).Rows[0][column]);
        }
        #endregion

        //=======================================================================
        #region MSCRM_CONFIG
        //=======================================================================

        /// <summary>
        /// Each deployment property to its value, held in whichever typed column is not NULL.
        /// </summary>
        public static IDictionary<string, string> GetDeploymentPropertiesDictionnary()
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            DataTable dataTable = ReadTable(ConfigurationDataBaseConnection, Utilities.SQLQ_DEPLOYMENTPROPERTIES);
            foreach (DataRow row in dataTable.Rows)
            {
                string value = string.Empty;
                foreach (DataColumn column in dataTable.Columns)
                {
                    if (column.ColumnName != "Id" && column.ColumnName != "ColumnName" && row[column] != DBNull.Value)
                    {
                        value = ToText(row[column]);
                        break;
                    }
                }
                dc[ToText(row["ColumnName"])] = value;
            }
            return dc;
        }

        public static IDictionary<string, string> GetConfigSettingsDictionnary()
        {
            return ReadColumns(ConfigurationDataBaseConnection, Utilities.SQLQ_CONFIGSETTINGS);
        }

        public static IDictionary<string, Dictionary<string, string>> GetServerDictionnary()
        {
            return ReadGroups(ConfigurationDataBaseConnection, Utilities.SQLQ_SERVERTABLE, "Name");
        }

        public static IDictionary<string, Dictionary<string, string>> GetOrganizationDictionnary()
        {
            return ReadGroups(ConfigurationDataBaseConnection, Utilities.SQLQ_ORGANIZATIONTABLE, "UniqueName");
        }
        #endregion

        //=======================================================================
        #region Organization Databases
        //=======================================================================
        public static IDictionary<string, string> GetBuildVersionDictionnary(string org)
        {
            return ReadColumns(OrganizationDatabaseConnectionString[org], Utilities.SQLQ_BUILDVERSION);
        }

        /// <summary>
        /// Each user's domain logon name to the user's full name.
        /// </summary>
        public static IDictionary<string, string> GetOrganizationUsersDictionnary(string org)
        {
            return ReadPairs(OrganizationDatabaseConnectionString[org], Utilities.SQLQ_USERS);
        }

        public static IDictionary<string, string> GetOrganizationBaseDictionnary(string org)
        {
            return ReadColumns(OrganizationDatabaseConnectionString[org], Utilities.SQLQ_ORGANIZATIONBASE);
        }

        /// <summary>
        /// The custom plug-in steps, ordered by assembly, plug-in name and entity code.
        /// </summary>
        public static DataTable GetOrganizationPluginsDictionnary(string org)
        {
            return ReadTable(OrganizationDatabaseConnectionString[org], Utilities.SQLQ_PLUGINS);
        }
        #endregion
    }
}
