// Stand-in for the BoardServerInterface.Security namespace of the product's other assemblies, which are not here.
using System;

namespace BoardServerInterface.Security
{
    public enum LicenseType
    {
        None,
        BEngOnly
    }

    [Serializable]
    public class UserStat
    {
        /// <summary>
        /// When the user last changed the password; DateTime.MinValue when never.
        /// </summary>
        public DateTime LastPasswordChange { get; set; }
    }
}
