// Engine stand-in, Connection family: the in-memory engine answering src/'s connection calls.
using System;
using System.Globalization;
using BoardCommunicationLayer;
using BoardSharedStructures;
using KeyFileController;

namespace BoardCommunicationLayer
{
    public partial class BEngInterface
    {
        public ConnectResponse NET_Connect(ClientRequest request, bool isOffice, bool arg3, LicenseEnum license, bool mdbEnabled, bool rdbEnabled, bool msOfficeForAll, bool mobileForAll, string entityGlobalizationLanguage, float arg10, CultureInfo culture)
        {
            throw new NotSupportedException("NET_Connect: not written yet");
        }

        public void NET_Disconnect(ClientRequest request)
        {
            throw new NotSupportedException("NET_Disconnect: not written yet");
        }
    }

}
