namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Names, registry paths, display formats, T-SQL texts and IIS metabase names shared by the
    /// report writer and the helpers. The display formats are composite formats: {0} receives the
    /// key padded with dots and {1} the value.
    /// </summary>
    internal static class Utilities
    {
        //=======================================================================
        #region CRM Windows Services
        //=======================================================================
        public const string MSCRMAsyncSvcName = "MSCRMAsyncService";
        public const string MSCRMAsyncMaintSvcName = "MSCRMAsyncService$maintenance";
        public const string MSCRMSandBoxSvcName = "MSCRMSandboxService";
        public const string MSCRMUnzipSvcName = "MSCRMUnzipService";
        #endregion

        //=======================================================================
        #region Registry Paths (HKEY_LOCAL_MACHINE)
        //=======================================================================
        public const string ServerRegKeyPath = @"SOFTWARE\Microsoft\MSCRM";
        // Windows Installer records the updates of a product under Updates\<product name>.
        public const string ServerHotfixHive = @"SOFTWARE\Microsoft\Updates\Microsoft Dynamics CRM Server 2011";
        public const string TCPIPParametersKey = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";
        public const string ServicesRegKeyPath = @"SYSTEM\CurrentControlSet\Services";
        #endregion

        //=======================================================================
        #region Display Formats
        //=======================================================================
        public const string DisplayWMIProperties = "{0}: {1}";
        public const string DisplayAppPoolCollection = "{0} Identity: {1}";
        public const string DisplayADPrivUserGroupProperty = "PrivUserGroup member {0}: {1}";
        public const string DisplayADPrivReportingGroupProperty = "PrivReportingGroup member {0}: {1}";
        public const string DisplayADSQLAccessGroupProperty = "SQLAccessGroup member {0}: {1}";
        public const string DisplayADReportingGroupProperty = "ReportingGroup member {0}: {1}";
        #endregion

        //=======================================================================
        #region SQL Server Queries
        //=======================================================================
        public const string SQLQ_SQLSERVERNAME = "SELECT @@SERVERNAME";
        public const string SQLQ_SQLSERVERLANGUAGE = "SELECT @@LANGUAGE";
        public const string SQLQ_SQLSERVERCOLLATION = "SELECT SERVERPROPERTY('Collation')";
        public const string SQLQ_SQLSERVERVERSION = "SELECT SERVERPROPERTY('ProductVersion')";
        public const string SQLQ_SQLSERVERSPLEVEL = "SELECT SERVERPROPERTY('ProductLevel')";
        public const string SQLQ_SQLSERVERISCLUSTER = "SELECT SERVERPROPERTY('IsClustered')";
        // sp_configure returns name, minimum, maximum, config_value and run_value.
        public const string SQLQ_SQLSERVERMAXDEGREEOFPARALLELISM = "EXEC sp_configure 'max degree of parallelism'";
        public const string SQLQ_ORGANIZATIONS = "SELECT UniqueName, ConnectionString FROM Organization ORDER BY UniqueName";
        public const string SQLQ_ORGANIZATIONTABLE = "SELECT * FROM Organization ORDER BY UniqueName";
        public const string SQLQ_SERVERTABLE = "SELECT * FROM Server ORDER BY Name";
        public const string SQLQ_DEPLOYMENTPROPERTIES = "SELECT * FROM DeploymentProperties ORDER BY ColumnName";
        public const string SQLQ_CONFIGSETTINGS = "SELECT * FROM ConfigSettings";
        public const string SQLQ_BUILDVERSION = "SELECT * FROM BuildVersion";
        public const string SQLQ_USERS = "SELECT DomainName, FullName FROM SystemUserBase ORDER BY DomainName";
        public const string SQLQ_ORGANIZATIONBASE = "SELECT * FROM OrganizationBase";
        // Custom plug-in steps, one row a step, ordered as the report writes its tree.
        public const string SQLQ_PLUGINS =
            "SELECT pa.name AS assemblyname, pa.sourcetypename, pt.isworkflowactivityname, pa.version, pt.name, " +
            "f.primaryobjecttypecode, s.name AS stepname, s.sdkmessageidname, s.stage, s.modename, s.supporteddeploymentname " +
            "FROM FilteredPluginAssembly pa " +
            "INNER JOIN FilteredPluginType pt ON pt.pluginassemblyid = pa.pluginassemblyid " +
            "INNER JOIN FilteredSdkMessageProcessingStep s ON s.plugintypeid = pt.plugintypeid " +
            "LEFT OUTER JOIN FilteredSdkMessageFilter f ON f.sdkmessagefilterid = s.sdkmessagefilterid " +
            "WHERE pa.customizationlevel = 1 " +
            "ORDER BY pa.name, pt.name, f.primaryobjecttypecode";
        #endregion

        //=======================================================================
        #region IIS Metabase
        //=======================================================================
        public const string IISPATH_W3SVC = "IIS://localhost/W3SVC";
        public const string IISPATH_AppPools = "IIS://localhost/W3SVC/AppPools";
        public const string IISPATH_RootMetabasePath = "/ROOT";
        public const string IISPATH_ImgsVDirMetabasePath = "/ROOT/_imgs";
        public const string IISPATH_StaticVDirMetabasePath = "/ROOT/_static";
        public const string IISPROP_NTAuthenticationProviders = "NTAuthenticationProviders";
        public const string IISPROP_AuthFlags = "AuthFlags";
        public const string IISPROP_ServerComment = "ServerComment";
        public const string IISPROP_ServerBindings = "ServerBindings";
        public const string IISPROP_AppPoolIdentityType = "AppPoolIdentityType";
        public const string IISPROP_WAMUserName = "WAMUserName";
        #endregion
    }
}
