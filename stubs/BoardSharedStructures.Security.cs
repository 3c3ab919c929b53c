// Stand-in for the BoardSharedStructures.Security namespace of the product's other assemblies, which are not here.
using System;

namespace BoardSharedStructures.Security
{
    [Serializable]
    public class BoardAuthenticationObject
    {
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
    }
}
