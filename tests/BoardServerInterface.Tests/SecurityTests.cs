/*
 * Tests the security store through the static BSI alias: users and profiles saved in one call and
 * read back, a password change checked against the current user's stored hash, refusal while
 * faulted, and the sign-in request built for a host with every response refused. Users are keyed
 * by name and built with a known hash, so tests can check exactly which hashes changed. The
 * current user, faulted flag and selected host are shared context and are restored in finally.
 */
using System;
using System.Linq;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using Xunit;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Users, profiles, passwords and licences, and the refused sign-in.
    /// </summary>
    public class SecurityTests
    {
        /// <summary>
        /// Each user's hash is its name plus "-hash", so a test knows the old hash ChangePassword
        /// must be given.
        /// </summary>
        private static GenericSerializableHashtable<string, BoardAuthenticationObject> Users(params string[] names)
        {
            var users = new GenericSerializableHashtable<string, BoardAuthenticationObject>();
            foreach (string name in names)
            {
                users.Add(name, new BoardAuthenticationObject { PasswordHash = name + "-hash" });
            }
            return users;
        }

        [Fact]
        public void SecurityIsStoredAndTheUsersOwnPasswordChanged()
        {
            var dbProfiles = new GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>>
            {
                { "SecurityDb", new GenericSerializableHashtable<string, BoardDbProfile> { { "Analyst", new BoardDbProfile() } } }
            };
            var folderProfiles = new GenericSerializableHashtableFast<string, FolderProfile> { { "Reports", new FolderProfile() } };
            BSI.SaveSecurity(Users("zoe", "ann"), new GenericSerializableHashtable<string, BoardSecurityProfile> { { "Admin", new BoardSecurityProfile() } },
                dbProfiles, folderProfiles);

            // The plain list is sorted by name, so ann comes before zoe even though zoe was added
            // first.
            Assert.Equal(new[] { "ann", "zoe" }, BSI.GetPlainUsersList());
            Assert.Equal("ann-hash", BSI.GetUsers()["ann"].PasswordHash);
            Assert.Equal(new[] { "Admin" }, BSI.GetSecurityProfiles().Keys);
            Assert.Equal(new[] { "Reports" }, BSI.GetFolderProfiles().Keys);
            Assert.Equal(new[] { "Analyst" }, BSI.GetDbProfiles("SecurityDb").Keys);
            // A database with no profiles gives an empty collection rather than null.
            Assert.Empty(BSI.GetDbProfiles("SecurityOtherDb"));
            // A user whose password never changed reports DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, BSI.GetUserStats()["ann"].LastPasswordChange);

            string user = BoardContext.Current.CurrentUsername;
            BoardContext.Current.CurrentUsername = "ann";
            try
            {
                // The old hash is checked against the current user's stored one; a mismatch throws
                // and nothing is changed.
                Assert.Throws<BoardClientException>(() => BSI.ChangePassword("wrong", "new-hash"));
                BSI.ChangePassword("ann-hash", "new-hash");
            }
            finally
            {
                BoardContext.Current.CurrentUsername = user;
            }
            // Only the current user's hash changed; zoe keeps hers.
            Assert.Equal("new-hash", BSI.GetUsers()["ann"].PasswordHash);
            Assert.Equal("zoe-hash", BSI.GetUsers()["zoe"].PasswordHash);
            Assert.True(BSI.GetUserStats()["ann"].LastPasswordChange > DateTime.MinValue);

            Assert.Empty(BSI.GetAvailableLicenses().Available);
            Assert.Empty(BSI.GetServerLicenseDescription());
        }

        [Fact]
        public void SaveSecurityStoresUsersBeforeFolderProfilesAndRefusesWhenFaulted()
        {
            var none = new GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>>();
            Assert.Throws<BoardClientException>(() => BSI.SaveSecurity(Users("first"), new GenericSerializableHashtable<string, BoardSecurityProfile>(), none, null));
            Assert.Equal(new[] { "first" }, BSI.GetPlainUsersList());

            BoardContext.Current.IsFaultedState = true;
            try
            {
                // While faulted, both saves are refused and the user list keeps only "first".
                Assert.Throws<BoardClientException>(() => BSI.SaveSecurity(Users("second"), null, none, null));
                Assert.Throws<BoardClientException>(() => BSI.FolderProfileStatusSave(false));
            }
            finally
            {
                BoardContext.Current.IsFaultedState = false;
            }
            Assert.Equal(new[] { "first" }, BSI.GetPlainUsersList());
        }

        [Fact]
        public void SignInRequestGoesToTheSelectedHostAndEveryResponseIsRefused()
        {
            HostDescription selected = BoardContext.Current.SelectedHost;
            try
            {
                var host = new HostDescription { Host = "analytics.example", BasePort = 9700 };
                // The URL is built from the host name and base port over https, with a trailing
                // slash, and the call also makes this exact object the selected host.
                Assert.Equal("https://analytics.example:9700/", BSI.GetSAMLAuthRequest(host).Url);
                Assert.Same(host, BoardContext.Current.SelectedHost);
            }
            finally
            {
                BoardContext.Current.SelectedHost = selected;
            }
            // Any response is refused, and the exception message contains "refused".
            var refused = Assert.Throws<BoardClientException>(() => BSI.ValidateSAMLResponse("<Response/>"));
            Assert.Contains("refused", refused.Message);
        }
    }
}
