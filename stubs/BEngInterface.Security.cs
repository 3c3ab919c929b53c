// Engine stand-in, Security family: the in-memory engine answering src/'s security calls.
using System;
using System.Collections.Generic;
using System.Linq;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardSAMLUtils;
using BoardServerInterface.Security;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        internal EngineSecurity ServerSecurity
        {
            get { return Store<EngineSecurity>("security"); }
        }

        /// <summary>
        /// A copy of a part of the security to store; security is saved whole, so a part left out
        /// is refused rather than taken as empty.
        /// </summary>
        private static T SecurityCopy<T>(T part, string name)
        {
            if (part == null)
            {
                throw new ArgumentNullException(name);
            }
            return Cloner.Clone(part);
        }

        public GenericSerializableHashtable<string, BoardDbProfile> DTB_SecurityLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(Database(request).Store<DbSecuritySettings>("security").Profiles);
            }
        }

        /// <summary>
        /// The sign-in request goes to the host selected for it.
        /// </summary>
        public SAMLAuthenticationRequest NET_GetSAMLAuthRequest(ClientRequest request)
        {
            HostDescription host = BoardContext.Current.SelectedHost;
            if (host == null)
            {
                throw new InvalidOperationException("No host is selected for the sign-in");
            }
            return new SAMLAuthenticationRequest { Url = new UriBuilder(Uri.UriSchemeHttps, host.Host, host.BasePort).Uri.ToString() };
        }

        /// <summary>
        /// No identity provider is here to vouch for a response: every one is refused.
        /// </summary>
        public string NET_ValidateSAMLResponse(ClientRequest request, string samlResponse)
        {
            throw new InvalidOperationException("The sign-in response is refused: no identity provider can validate it");
        }

        public GenericSerializableHashtable<string, BoardAuthenticationObject> SEC_AuthenticationObjectsLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(ServerSecurity.Users);
            }
        }

        /// <summary>
        /// Changes the request's user's password hash when the old hash matches; refuses otherwise.
        /// </summary>
        public void SEC_ChangePassword(ClientRequest request, string oldPasswordHash, string newPasswordHash)
        {
            lock (SyncRoot)
            {
                BoardAuthenticationObject user;
                if (request.Username == null || !ServerSecurity.Users.TryGetValue(request.Username, out user) || user.PasswordHash != oldPasswordHash)
                {
                    throw new InvalidOperationException("The password of " + request.Username + " is not changed: the old password does not match");
                }
                user.PasswordHash = newPasswordHash;
                ServerSecurity.Stats[request.Username] = new UserStat { LastPasswordChange = DateTime.Now };
            }
        }

        public void SEC_FolderProfileStatusSave(ClientRequest request, bool isFolderProfileSecurityEnabled)
        {
            lock (SyncRoot)
            {
                ServerSecurity.FolderProfilesEnabled = isFolderProfileSecurityEnabled;
            }
        }

        public GenericSerializableHashtableFast<string, FolderProfile> SEC_FolderProfilesLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(ServerSecurity.FolderProfiles);
            }
        }

        public void SEC_FolderProfilesSave(ClientRequest request, GenericSerializableHashtableFast<string, FolderProfile> folderProfiles)
        {
            lock (SyncRoot)
            {
                ServerSecurity.FolderProfiles = SecurityCopy(folderProfiles, "folderProfiles");
            }
        }

        /// <summary>
        /// No licence key is installed here: no key parameters.
        /// </summary>
        public List<TypedPair<string, string>> SEC_GetServerKeyParams(ClientRequest request)
        {
            return new List<TypedPair<string, string>>();
        }

        public List<string> SEC_GetUsersList(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return ServerSecurity.Users.Keys.OrderBy(u => u, StringComparer.OrdinalIgnoreCase).ToList();
            }
        }

        /// <summary>
        /// No licence is granted here: none is available.
        /// </summary>
        public GetAvailableLicensesResponse SEC_LicensesAvailable(ClientRequest request)
        {
            return new GetAvailableLicensesResponse();
        }

        public GenericSerializableHashtable<string, BoardSecurityProfile> SEC_ProfilesLoad(ClientRequest request)
        {
            lock (SyncRoot)
            {
                return Cloner.Clone(ServerSecurity.Profiles);
            }
        }

        /// <summary>
        /// Stores the users and profiles, and the profiles of each database named in dbProfiles
        /// (kept in that database's security settings).
        /// </summary>
        public void SEC_SecuritySave(ClientRequest request, GenericSerializableHashtable<string, BoardAuthenticationObject> users, GenericSerializableHashtable<string, BoardSecurityProfile> profiles, GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>> dbProfiles)
        {
            lock (SyncRoot)
            {
                users = SecurityCopy(users, "users");
                profiles = SecurityCopy(profiles, "profiles");
                dbProfiles = SecurityCopy(dbProfiles, "dbProfiles");
                ServerSecurity.Users = users;
                ServerSecurity.Profiles = profiles;
                foreach (KeyValuePair<string, GenericSerializableHashtable<string, BoardDbProfile>> db in dbProfiles)
                {
                    Database(db.Key).Store<DbSecuritySettings>("security").Profiles = db.Value;
                }
            }
        }

        /// <summary>
        /// One stat per user: when the user last changed the password.
        /// </summary>
        public GenericSerializableHashtable<string, UserStat> SEC_UsersStats(ClientRequest request)
        {
            lock (SyncRoot)
            {
                GenericSerializableHashtable<string, UserStat> stats = new GenericSerializableHashtable<string, UserStat>();
                foreach (string user in ServerSecurity.Users.Keys)
                {
                    UserStat stat;
                    ServerSecurity.Stats.TryGetValue(user, out stat);
                    stats.Add(user, stat == null ? new UserStat() : Cloner.Clone(stat));
                }
                return stats;
            }
        }
    }

    /// <summary>
    /// The server's security: users, profiles, folder profiles (and whether they are enforced),
    /// and the users' stats. The profiles of each database are kept in its own security settings.
    /// </summary>
    [Serializable]
    internal class EngineSecurity
    {
        public GenericSerializableHashtable<string, BoardAuthenticationObject> Users { get; set; } = new GenericSerializableHashtable<string, BoardAuthenticationObject>();
        public GenericSerializableHashtable<string, BoardSecurityProfile> Profiles { get; set; } = new GenericSerializableHashtable<string, BoardSecurityProfile>();
        public GenericSerializableHashtableFast<string, FolderProfile> FolderProfiles { get; set; } = new GenericSerializableHashtableFast<string, FolderProfile>();
        public bool FolderProfilesEnabled { get; set; }
        public Dictionary<string, UserStat> Stats { get; } = new Dictionary<string, UserStat>();
    }
}
