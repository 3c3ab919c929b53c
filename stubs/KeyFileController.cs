// Stand-in for the KeyFileController namespace of the product's other assemblies, which are not here.
using System;

namespace KeyFileController
{
    public enum LicenseEnum
    {
        None,
        GALARIA
    }

    /// <summary>
    /// What the client's key file grants: no key file is read here, so a caller that has none
    /// passes the default, no licence.
    /// </summary>
    public class ClientLicenseInfo
    {
        public LicenseEnum License { get; set; }
        public bool MDBenabled { get; set; }
        public bool RDBenabled { get; set; }
        public bool MSOfficeForAll { get; set; }
        public bool MobileForAll { get; set; }
    }
}
