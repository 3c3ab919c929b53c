// Stand-in for the BEng namespace of the product's other assemblies, which are not here.
using System;

namespace BEng
{
    public static class Net_Interface
    {
        public static void NET_ServerInitialize(string licenseFile)
        {
            // No licence is granted by this stand-in: the in-process engine never starts.
            throw new InvalidOperationException("The engine cannot start: no valid licence in " + licenseFile);
        }
    }
}
