using System;
using System.Linq;
using System.Text;
using System.DirectoryServices;

namespace LdapAuth
{
    public class LdapServer
    {
        public LdapServer(string hostName, string baseDn)
        {
            HostName = hostName;
            BaseDn = baseDn;
            Username = "";
            Password = "";
            // The first Connect attempt does not pass AuthType; the value only decides the retry,
            // and from Anonymous the retry switches to None.
            AuthType = AuthenticationTypes.Anonymous;
        }

        public LdapServer(string hostName, string baseDn, string username, string password)
        {
            HostName = hostName;
            BaseDn = baseDn;
            Username = username;
            Password = password;
            // Starting at None means a failed first Connect retries with Anonymous.
            AuthType = AuthenticationTypes.None;
        }

        public string HostName { get; private set; }
        public string BaseDn { get; set; }
        public string Filter { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public AuthenticationTypes AuthType { get; set; }
        /// <summary>
        /// Each Connect disposes the previous entry before replacing it, and checkUser builds its
        /// searcher on whatever entry is current.
        /// </summary>
        public DirectoryEntry DirEntry { get; set; }

        /// <summary>
        /// The toggled AuthType persists, so repeated calls alternate: from None, a failure sets
        /// Anonymous for this retry, and a later failing call's retry uses None again.
        /// </summary>
        private void Connect()
        {
            string entry = "LDAP://" + HostName+ "/" + BaseDn;
            try
            {
                DirEntry?.Dispose();
                DirEntry = new DirectoryEntry(entry, Username, Password);
                // Execute something on object to force exception
                // Could be any valid operation
                // We need to check it anyway.
                object nativeObject = DirEntry.NativeObject;
            }
            catch (Exception)
            {
                // Anonymous becomes None; any other value becomes Anonymous.
                if (AuthType == AuthenticationTypes.Anonymous) AuthType = AuthenticationTypes.None;
                else AuthType = AuthenticationTypes.Anonymous;
 
                try
                {
                    DirEntry.Dispose();
                    DirEntry = new DirectoryEntry(entry, Username, Password, AuthType);
                    // Again force exception by executing something on object
                    // Same as before
                    object nativeObject = DirEntry.NativeObject;
                }
                catch (Exception)
                {
                    // The message is generic and does not carry the inner exception's details.
                    throw new Exception("Impossibile collegarsi con il server LDAP");
                }
            }
        }

        /// <summary>
        /// Replaces the filter metacharacters backslash, asterisk, both parentheses and NUL with a
        /// backslash and two hex digits, so "a*(b)" becomes "a\2a\28b\29"; null comes back as null
        /// and empty as empty.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (value == null) return value;

            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        private static bool VerifyPassword(SearchResult result, string username, string password)
        {
            // No bind is attempted with a null or empty password; such input is simply rejected.
            if (string.IsNullOrEmpty(password)) return false;

            string path = result.Path;
            int prefixLength = "LDAP://".Length;
            int start = path.IndexOf('/', prefixLength);
            string userDn = (start < 0 ? path.Substring(prefixLength) : path.Substring(start + 1)).Replace("\\/", "/");

            // Both attempts bind to the user's own entry path; the DN attempt runs only when the
            // Secure one fails.
            if (TryBind(path, username, password, AuthenticationTypes.Secure)) return true;
            return TryBind(path, userDn, password, AuthenticationTypes.None);
        }

        /// <summary>
        /// Succeeds only if reading NativeObject does not throw, so a wrong password, an
        /// unreachable server or any other error all give false; the entry is disposed either way.
        /// </summary>
        private static bool TryBind(string path, string user, string password, AuthenticationTypes authType)
        {
            try
            {
                using (DirectoryEntry userEntry = new DirectoryEntry(path, user, password, authType))
                {
                    // Force the bind with the user's credentials
                    object nativeObject = userEntry.NativeObject;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when neither attribute matches or the password is rejected; a failed
        /// connection throws from Connect instead.
        /// </summary>
        public LdapUser checkUser(string username, string password)
        {
            Connect(); //connect to ldap server

            System.DirectoryServices.DirectorySearcher search = new System.DirectoryServices.DirectorySearcher(DirEntry);
            
            // These six names are exactly the attributes LdapUser reads back.
            search.PropertiesToLoad.Add("SAMAccountName");
            search.PropertiesToLoad.Add("uid");
            search.PropertiesToLoad.Add("cn");
            search.PropertiesToLoad.Add("displayName");
            search.PropertiesToLoad.Add("givenName");
            search.PropertiesToLoad.Add("sn");

            string escapedUsername = EscapeFilterValue(username);
            search.Filter = "(SAMAccountName=" + escapedUsername + ")";
            // FindOne returns a single entry, so when several share the value only that one is
            // checked.
            SearchResult result = search.FindOne();

            if (result == null) {
                search.Filter = "(uid=" + escapedUsername + ")";
                result = search.FindOne();
                if (result == null ) {
                    return null;
                }
            }

            if (!VerifyPassword(result, username, password)) {
                return null;
            }

            return new LdapUser(result);
        }

    }
    
    [System.Diagnostics.DebuggerDisplay("{Uid}")]
    public class LdapUser
    {
        /// <summary>
        /// When both SAMAccountName and uid are present, uid is read second and wins for Uid; each
        /// property takes only the first value of an attribute and stays null when the attribute is
        /// absent.
        /// </summary>
        internal LdapUser(SearchResult entry)
        {
             if (entry.Properties.Contains("SAMAccountName")){
                 Uid = entry.Properties["SAMAccountName"][0].ToString();
             }

             if (entry.Properties.Contains("uid")){
                 Uid = entry.Properties["uid"][0].ToString();
             }

             if (entry.Properties.Contains("cn")) {
                 Name = entry.Properties["cn"][0].ToString();
             }

             if (entry.Properties.Contains("displayName")) {
                 DisplayName = entry.Properties["displayName"][0].ToString();
             }

             if (entry.Properties.Contains("givenName")) {
                 FirstName = entry.Properties["givenName"][0].ToString();
             }

             if (entry.Properties.Contains("sn")) {
                 LastName = entry.Properties["sn"][0].ToString();
             }

        }

        public string Uid { get; private set; }
        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
    }

}
