// Engine stand-in, Security family: the in-memory engine answering src/'s security calls.
using System;
using System.Collections.Generic;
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
        public GenericSerializableHashtable<string, BoardDbProfile> DTB_SecurityLoad(ClientRequest request)
        {
            throw new NotSupportedException("DTB_SecurityLoad: not written yet");
        }

        public SAMLAuthenticationRequest NET_GetSAMLAuthRequest(ClientRequest request)
        {
            throw new NotSupportedException("NET_GetSAMLAuthRequest: not written yet");
        }

        public string NET_ValidateSAMLResponse(ClientRequest request, string samlResponse)
        {
            throw new NotSupportedException("NET_ValidateSAMLResponse: not written yet");
        }

        public GenericSerializableHashtable<string, BoardAuthenticationObject> SEC_AuthenticationObjectsLoad(ClientRequest request)
        {
            throw new NotSupportedException("SEC_AuthenticationObjectsLoad: not written yet");
        }

        public void SEC_ChangePassword(ClientRequest request, string oldPasswordHash, string newPasswordHash)
        {
            throw new NotSupportedException("SEC_ChangePassword: not written yet");
        }

        public void SEC_FolderProfileStatusSave(ClientRequest request, bool isFolderProfileSecurityEnabled)
        {
            throw new NotSupportedException("SEC_FolderProfileStatusSave: not written yet");
        }

        public GenericSerializableHashtableFast<string, FolderProfile> SEC_FolderProfilesLoad(ClientRequest request)
        {
            throw new NotSupportedException("SEC_FolderProfilesLoad: not written yet");
        }

        public void SEC_FolderProfilesSave(ClientRequest request, GenericSerializableHashtableFast<string, FolderProfile> folderProfiles)
        {
            throw new NotSupportedException("SEC_FolderProfilesSave: not written yet");
        }

        public List<TypedPair<string, string>> SEC_GetServerKeyParams(ClientRequest request)
        {
            throw new NotSupportedException("SEC_GetServerKeyParams: not written yet");
        }

        public List<string> SEC_GetUsersList(ClientRequest request)
        {
            throw new NotSupportedException("SEC_GetUsersList: not written yet");
        }

        public GetAvailableLicensesResponse SEC_LicensesAvailable(ClientRequest request)
        {
            throw new NotSupportedException("SEC_LicensesAvailable: not written yet");
        }

        public GenericSerializableHashtable<string, BoardSecurityProfile> SEC_ProfilesLoad(ClientRequest request)
        {
            throw new NotSupportedException("SEC_ProfilesLoad: not written yet");
        }

        public void SEC_SecuritySave(ClientRequest request, GenericSerializableHashtable<string, BoardAuthenticationObject> users, GenericSerializableHashtable<string, BoardSecurityProfile> profiles, GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>> dbProfiles)
        {
            throw new NotSupportedException("SEC_SecuritySave: not written yet");
        }

        public GenericSerializableHashtable<string, BoardServerInterface.Security.UserStat> SEC_UsersStats(ClientRequest request)
        {
            throw new NotSupportedException("SEC_UsersStats: not written yet");
        }
    }

}
