// Stand-in for the BoardServerInterface.Security namespace of the product's other assemblies, which are not here.
using System;

namespace BoardServerInterface.Security
{
    public enum LicenseType
    {
        BEngOnly
    }

    [Serializable]
    public class UserStat
    {
    }
}
