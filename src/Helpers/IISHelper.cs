using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Reads the IIS metabase through ADSI (IIS://localhost/W3SVC...). The CRM web site's own
    /// metabase path comes from the CRM server's registry key.
    /// </summary>
    internal static class IISHelper
    {
        /// <summary>
        /// The IIS authentication flags (AuthFlags bits).
        /// </summary>
        [Flags]
        private enum AuthFlags
        {
            Anonymous = 1,
            Basic = 2,
            NTLM = 4,
            Digest = 16,
            Passport = 64
        }

        private static object ReadProperty(string adsiPath, string property)
        {
            using (DirectoryEntry entry = new DirectoryEntry(adsiPath))
            {
                return entry.Properties[property].Value;
            }
        }

        private static string AuthFlagsText(string metabasePath)
        {
            object authFlags = ReadProperty(RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat + metabasePath, Utilities.IISPROP_AuthFlags);
            return ((AuthFlags)Convert.ToInt32(authFlags)).ToString();
        }

        /// <summary>
        /// One array a web site, keyed by its metabase name: site name, IP address, port and host
        /// header of its first binding ("IP:port:host header").
        /// </summary>
        public static IDictionary<string, string[]> GetCrmWebSrvBindings4AllWebSites
        {
            get
            {
                Dictionary<string, string[]> dc = new Dictionary<string, string[]>();
                using (DirectoryEntry w3svc = new DirectoryEntry(Utilities.IISPATH_W3SVC))
                {
                    foreach (DirectoryEntry site in w3svc.Children)
                    {
                        if (site.SchemaClassName == "IIsWebServer")
                        {
                            string binding = Convert.ToString(site.Properties[Utilities.IISPROP_ServerBindings][0]);
                            string[] parts = binding.Split(new char[] { ':' }, 3);
                            dc.Add(site.Name, new string[] { Convert.ToString(site.Properties[Utilities.IISPROP_ServerComment].Value), parts[0], parts[1], parts[2] });
                        }
                        site.Dispose();
                    }
                }
                return dc;
            }
        }

        /// <summary>
        /// Each application pool and the identity it runs as.
        /// </summary>
        public static IDictionary<string, string> GetCrmWebSrvAppPoolsListCollection
        {
            get
            {
                Dictionary<string, string> dc = new Dictionary<string, string>();
                using (DirectoryEntry appPools = new DirectoryEntry(Utilities.IISPATH_AppPools))
                {
                    foreach (DirectoryEntry pool in appPools.Children)
                    {
                        string identity;
                        // AppPoolIdentityType 3 is a specified user, whose account is WAMUserName.
                        switch (Convert.ToInt32(pool.Properties[Utilities.IISPROP_AppPoolIdentityType].Value))
                        {
                            case 0:
                                identity = "LocalSystem";
                                break;
                            case 1:
                                identity = "LocalService";
                                break;
                            case 2:
                                identity = "NetworkService";
                                break;
                            case 3:
                                identity = Convert.ToString(pool.Properties[Utilities.IISPROP_WAMUserName].Value);
                                break;
                            default:
                                identity = "ApplicationPoolIdentity";
                                break;
                        }
                        dc.Add(pool.Name, identity);
                        pool.Dispose();
                    }
                }
                return dc;
            }
        }

        public static string CrmWebSiteNTAutenticationProviders
        {
            get { return Convert.ToString(ReadProperty(RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat, Utilities.IISPROP_NTAuthenticationProviders)); }
        }

        public static string CrmWebSiteRootAuthflagsTEXT
        {
            get { return AuthFlagsText(Utilities.IISPATH_RootMetabasePath); }
        }

        public static string CrmWebSiteImgsFolderAuthFlagsTEXT
        {
            get { return AuthFlagsText(Utilities.IISPATH_ImgsVDirMetabasePath); }
        }

        public static string CrmWebSiteStaticFolderAuthFlagsTEXT
        {
            get { return AuthFlagsText(Utilities.IISPATH_StaticVDirMetabasePath); }
        }
    }
}
