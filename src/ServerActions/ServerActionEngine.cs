using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardServerInterface.ServerActions.Workspace;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardUtilities;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Marks whether an action runs in a screen context or a procedure context.
    /// </summary>
    public enum ContextType
    { 
        SCREEN,
        PROCEDURE
    }

    /// <summary>
    /// Common interface for all the Server Side Action
    /// A class which implement this interface contain specific server business logic functions.
    /// </summary>
    internal interface IServerAction
    {
        /// <summary>
        /// Gets or sets InputParams
        /// </summary>
        IInputParameters InputParams
        {
            get;
            set;
        }

        /// <summary>
        /// Server side function called by Server Action Engine when an action to execute on the server side
        /// </summary>
        IServerActionResponse ServerFunctionCall(string DbName);
    }   

    /// <summary>
    /// Marker interface for the input parameters of a Server Side Action
    /// </summary>
    public interface IInputParameters
    {
    }
}
