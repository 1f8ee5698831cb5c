using System.Collections.Generic;
using System.DirectoryServices;

namespace CrmDiagTool2011.Helpers
{
    /// <summary>
    /// Reads the CRM deployment's security groups from Active Directory, in the current domain.
    /// Each group is found by its name, "PrivUserGroup {...}" and so on.
    /// </summary>
    internal static class ADHelper
    {
        private const string PrivUserGroup = "PrivUserGroup";
        private const string PrivReportingGroup = "PrivReportingGroup";
        private const string SQLAccessGroup = "SQLAccessGroup";
        private const string ReportingGroup = "ReportingGroup";

        /// <summary>
        /// The distinguished name of the first group named "groupName {...}".
        /// </summary>
        private static string FindGroupDN(string groupName)
        {
            using (DirectorySearcher searcher = new DirectorySearcher("(&(objectCategory=group)(cn=" + groupName + " {*))", new string[] { "distinguishedName" }))
            {
                SearchResult result = searcher.FindOne();
                if (result == null)
                {
                    throw new KeyNotFoundException("No Active Directory group named " + groupName + " {...}");
                }
                return result.Properties["distinguishedName"][0].ToString();
            }
        }

        private static IDictionary<string, string> GroupDN(string groupName)
        {
            Dictionary<string, string> dc = new Dictionary<string, string>();
            dc.Add("distinguishedName", FindGroupDN(groupName));
            return dc;
        }

        /// <summary>
        /// The members of the group: account name to distinguished name.
        /// </summary>
        private static IDictionary<string, string> GroupMembers(string groupName)
        {
            // The characters that LDAP filters reserve are escaped in the group's name.
            string groupDN = FindGroupDN(groupName).Replace(@"\", @"\5c").Replace("*", @"\2a").Replace("(", @"\28").Replace(")", @"\29");
            Dictionary<string, string> dc = new Dictionary<string, string>();
            using (DirectorySearcher searcher = new DirectorySearcher("(memberOf=" + groupDN + ")", new string[] { "sAMAccountName", "distinguishedName" }))
            {
                searcher.PageSize = 1000;
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult result in results)
                    {
                        dc[result.Properties["sAMAccountName"][0].ToString()] = result.Properties["distinguishedName"][0].ToString();
                    }
                }
            }
            return dc;
        }

        public static IDictionary<string, string> PrivUserGroupDN
        {
            get { return GroupDN(PrivUserGroup); }
        }

        public static IDictionary<string, string> PrivUserGroupMembership
        {
            get { return GroupMembers(PrivUserGroup); }
        }

        public static IDictionary<string, string> PrivReportingGroupDN
        {
            get { return GroupDN(PrivReportingGroup); }
        }

        public static IDictionary<string, string> PrivReportingGroupMemberShip
        {
            get { return GroupMembers(PrivReportingGroup); }
        }

        public static IDictionary<string, string> SQLAccessGroupDN
        {
            get { return GroupDN(SQLAccessGroup); }
        }

        public static IDictionary<string, string> SQLAccessGroupMemberShip
        {
            get { return GroupMembers(SQLAccessGroup); }
        }

        public static IDictionary<string, string> ReportingGroupDN
        {
            get { return GroupDN(ReportingGroup); }
        }

        public static IDictionary<string, string> ReportingGroupMemberShip
        {
            get { return GroupMembers(ReportingGroup); }
        }
    }
}
