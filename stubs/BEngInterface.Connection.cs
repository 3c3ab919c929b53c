// Engine stand-in, Connection family: the in-memory engine answering src/'s connection calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.Security.FolderEnum;
using BoardUtilities;
using KeyFileController;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        /// <summary>
        /// Opens a session under the request's machine cookie, or a new one, and answers what the
        /// engine holds. No licence is granted: License stays at its default.
        /// </summary>
        public ConnectResponse NET_Connect(ClientRequest request, bool isOffice, bool flag, LicenseEnum license, bool mdbEnabled, bool rdbEnabled, bool msOfficeForAll, bool mobileForAll, string entityGlobalizationLanguage, float version, CultureInfo culture)
        {
            lock (SyncRoot)
            {
                string cookie = string.IsNullOrEmpty(request.MachineCookie) ? Guid.NewGuid().ToString("N") : request.MachineCookie;
                Store<HashSet<string>>("sessions").Add(cookie);
                Dictionary<string, string> customization = Store<Dictionary<string, string>>("customization");
                string colors;
                string toolbox;
                customization.TryGetValue("colors", out colors);
                customization.TryGetValue("toolbox", out toolbox);
                return new ConnectResponse
                {
                    MachineCookie = cookie,
                    AvailableDatabases = CRW_GetDbList(request),
                    ServerCultureInfo = (culture ?? CultureInfo.InvariantCulture).Name,
                    CorporateColors = colors,
                    ToolboxCustomization = toolbox,
                    FolderRights = new GenericSerializableHashtable<string, FolderRight>(),
                    IsSecurityFolderProfileEnabled = ServerSecurity.FolderProfilesEnabled,
                    OldPasswords = new List<string>(),
                };
            }
        }

        /// <summary>
        /// Ends the session of the request's cookie. A request without a cookie names no session; a
        /// cookie with no session open is refused.
        /// </summary>
        public void NET_Disconnect(ClientRequest request)
        {
            lock (SyncRoot)
            {
                if (!string.IsNullOrEmpty(request.MachineCookie) && !Store<HashSet<string>>("sessions").Remove(request.MachineCookie))
                {
                    throw new InvalidOperationException("No session is open for this machine cookie");
                }
            }
        }
    }

}
