// Stand-in for the BoardSharedStructures.Security namespace of the product's other assemblies, which are not here.
using System;
using BoardServerInterface.Security;
using BoardUtilities;

namespace BoardSharedStructures.Security
{
    [Serializable]
    public class BoardAuthenticationObject
    {
        public string PasswordHash { get; set; }
    }

    [Serializable]
    public class BoardSecurityProfile
    {
    }

    [Serializable]
    public class BoardDbProfile
    {
    }

    [Serializable]
    public class FolderProfile
    {
    }

    [Serializable]
    public class GetAvailableLicensesResponse
    {
        /// <summary>
        /// The licences still available, by type.
        /// </summary>
        public GenericSerializableHashtable<LicenseType, int> Available { get; set; } = new GenericSerializableHashtable<LicenseType, int>();
    }
}
