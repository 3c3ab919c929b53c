// Stand-in for the ViewModelUtils namespace of the product's other assemblies, which are not here.
using System;
using System.Collections.Generic;
using BoardSharedStructures;

namespace ViewModelUtils
{
    public class ServerConnectedMessage
    {
    }

    public class ServerDisconnectingMessage
    {
    }

    public class UpdatedDataDictionaryMessage
    {
        public DataDictionary Dd { get; set; }
        public string DbName { get; set; }
        public UpdatedDataDictionaryMessage(string dbName, DataDictionary dd)
        {
            DbName = dbName;
            Dd = dd;
        }
    }

    public static class ServiceLocator
    {
        public static ISecurityService SecurityService { get; } = new SecurityServiceState();

        private class SecurityServiceState : ISecurityService
        {
            public bool NeedForceNewPassword { get; set; }
            public List<string> LastUsedPasswords { get; set; }
            public bool ManagePassword { get; set; }
        }
    }

    public interface ISecurityService
    {
        bool NeedForceNewPassword { get; set; }
        List<string> LastUsedPasswords { get; set; }
        bool ManagePassword { get; set; }
    }
}
