/*
 * Wraps each server procedure, such as bulk extracts and reloads, data mart creation, MDX
 * federation, clears, data flow and data reads, in an IServerAction that pairs a parameters object
 * with a single engine call. A caller fills InputParams, usually with the matching Params class,
 * then calls ServerFunctionCall. ServerFunctionCall casts InputParams back and forwards its fields
 * positionally to a method on BEngInterface.Current. Most getters create default parameters on
 * first read, so a caller can read InputParams and set fields on the returned object directly.
 * FLW_ calls take the request carried inside the parameters and ignore DbName, while the PRO_ and
 * DTB_ calls build a ClientRequest from DbName. AskDataDictionaryAction alone adds logic: it
 * combines a cached or deserialized dictionary with the server's answer and can ask the server a
 * second time.
 */
using System.Collections.Generic;
using System.Linq;
using BoardServiceContract;
using System.IO;
using BoardSharedStructures;
using BoardBaseClasses;

namespace BoardServerInterface.ServerActions
{
    /// <summary>
    /// Runs a fast-track procedure. The backing field is typed RunFastTrackParams, so assigning any
    /// other IInputParameters type to InputParams throws InvalidCastException at assignment time
    /// rather than inside ServerFunctionCall.
    /// </summary>
    internal class RunFastTrackAction : IServerAction
    {
        private RunFastTrackParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                // The lazy default means this getter never returns null; assigning null only makes
                // the next read create a fresh, empty RunFastTrackParams.
                return this.m_InputParams ?? (this.m_InputParams = new RunFastTrackParams());
            }
            set
            {
                this.m_InputParams = (RunFastTrackParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Each cast goes through the getter again. The five values are positional, so their
            // order must match FLW_FastTrackEXEC.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_FastTrackEXEC(((RunFastTrackParams)InputParams).ClientRequest, ((RunFastTrackParams)InputParams).ProcedureDescription, ((RunFastTrackParams)InputParams).UserName, ((RunFastTrackParams)InputParams).Configuration, ((RunFastTrackParams)InputParams).FileName);
        }
    }

    /// <summary>
    /// Adds the fast-track configuration and file name to the inherited ClientRequest,
    /// ProcedureDescription and UserName that the call forwards first.
    /// </summary>
    internal class RunFastTrackParams : ClientRequestParams
    {
        public BoardSharedStructures.FastTrack.FastTrackConfiguration Configuration { get; set; }
        public string FileName { get; set; }
    }

    /// <summary>
    /// Shared by tree and cube extraction. It derives from the filtered request base, so the
    /// extract calls receive ClientRequestWithFilters instead of the plain ClientRequest.
    /// </summary>
    internal class ExtractAllParams : ClientRequestWithFiltersParams
    {
        public bool AllVersions { get; set; }
        public string OutputFileName { get; set; }
    }

    /// <summary>
    /// The field is typed IInputParameters, so a wrong parameter type is detected only by the casts
    /// in ServerFunctionCall. Because ExtractAllCubesParams derives from ExtractAllParams, an
    /// instance of it is also accepted here, and its FloatingPoint flag is not passed.
    /// </summary>
    internal class ExtractAllTreesAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new ExtractAllParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_AllTreesExtract(((ExtractAllParams)InputParams).ClientRequestWithFilters, ((ExtractAllParams)InputParams).ProcedureDescription, ((ExtractAllParams)InputParams).UserName, ((ExtractAllParams)InputParams).OutputFileName, ((ExtractAllParams)InputParams).AllVersions);
        }
    }

    /// <summary>
    /// Adds only the floating-point flag. The cube extract passes FloatingPoint before the
    /// inherited AllVersions, so both bools sit next to each other and a swap would still compile.
    /// </summary>
    internal class ExtractAllCubesParams : ExtractAllParams
    {
        public bool FloatingPoint { get; set; }
    }

    internal class ExtractAllCubesAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new ExtractAllCubesParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_AllCubesExtract(((ExtractAllCubesParams)InputParams).ClientRequestWithFilters,
                ((ExtractAllCubesParams)InputParams).ProcedureDescription,
                ((ExtractAllCubesParams)InputParams).UserName,
                ((ExtractAllCubesParams)InputParams).OutputFileName,
                ((ExtractAllCubesParams)InputParams).FloatingPoint,
                ((ExtractAllCubesParams)InputParams).AllVersions);
        
        }

    }


    /// <summary>
    /// Used by both ReloadAllTreesAction and ReloadAllCubesAction, which differ only in the engine
    /// method they call. The two bools are forwarded after OutputFileName in declaration order.
    /// </summary>
    internal class ReloadAllParams : ClientRequestParams
    {
        public bool ClearBeforeLoad { get; set; }
        public bool DeleteASCIIFiles { get; set; }
        public string OutputFileName { get; set; }
    }

    internal class ReloadAllTreesAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new ReloadAllParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_AllTreesReload(((ReloadAllParams)InputParams).ClientRequest,
                ((ReloadAllParams)InputParams).ProcedureDescription,
                ((ReloadAllParams)InputParams).UserName,
                ((ReloadAllParams)InputParams).OutputFileName,
                ((ReloadAllParams)InputParams).ClearBeforeLoad,
                ((ReloadAllParams)InputParams).DeleteASCIIFiles);
        }
    }

    internal class ReloadAllCubesAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new ReloadAllParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_AllCubesReload(((ReloadAllParams)InputParams).ClientRequest,
                ((ReloadAllParams)InputParams).ProcedureDescription,
                ((ReloadAllParams)InputParams).UserName,
                ((ReloadAllParams)InputParams).OutputFileName,
                ((ReloadAllParams)InputParams).ClearBeforeLoad,
                ((ReloadAllParams)InputParams).DeleteASCIIFiles);

        }

    }
    
    /// <summary>
    /// The fields are forwarded in a different order from their declaration here: name, entity,
    /// users, path, years, replace flag, folder flag. Keep the call's argument list in step with
    /// FLW_DataMartCreate when adding fields.
    /// </summary>
    internal class DataMartCreateParams : ClientRequestWithFiltersParams
    {
        public bool ReplaceDB { get; set; }
        public int EntityIdx { get; set; }
        public short YearFrom { get; set; }
        public short YearTo { get; set; }
        public string DataMartName { get; set; }
        public string DataMartPath { get; set; }
        public bool UseDataMartFolders { get; set; }
        /// <summary>
        /// Users has no default and stays null unless assigned; it is forwarded as is.
        /// </summary>
        public List<string> Users { get; set; }
    }

    internal class DataMartCreateAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new DataMartCreateParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // YearFrom and YearTo are adjacent shorts, and ReplaceDB and UseDataMartFolders are
            // adjacent bools, so swapping either pair still compiles.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_DataMartCreate(((DataMartCreateParams)InputParams).ClientRequestWithFilters,
                ((DataMartCreateParams)InputParams).ProcedureDescription,
                ((DataMartCreateParams)InputParams).UserName,
                ((DataMartCreateParams)InputParams).DataMartName,
                ((DataMartCreateParams)InputParams).EntityIdx,
                ((DataMartCreateParams)InputParams).Users,
                ((DataMartCreateParams)InputParams).DataMartPath,
                ((DataMartCreateParams)InputParams).YearFrom,
                ((DataMartCreateParams)InputParams).YearTo,
                ((DataMartCreateParams)InputParams).ReplaceDB,
                ((DataMartCreateParams)InputParams).UseDataMartFolders);
        }
    }



    /// <summary>
    /// Runs the federator call with twenty values taken from MdxParams, all passed positionally.
    /// </summary>
    internal class MdxAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                // The first read stores a new MdxParams, so later reads and ServerFunctionCall see
                // the same instance the caller filled in.
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new MdxParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Many neighbouring arguments share a type (several bools, and the three shorts
            // CodeDescWidth, CodeDescIncrement and MembersToSample), so a misplaced argument still
            // compiles. Check this order against FLW_Federator when editing.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_Federator(((MdxParams)InputParams).ClientRequest,
                ((MdxParams)InputParams).ProcedureDescription,
                ((MdxParams)InputParams).UserName,
                ((MdxParams)InputParams).Connection,
                ((MdxParams)InputParams).CubeName,
                ((MdxParams)InputParams).EntitiesDefsMerge,
                ((MdxParams)InputParams).EntitiesMembersMerge,
                ((MdxParams)InputParams).CubesDefsMerge,
                ((MdxParams)InputParams).ForcedBaseEntities,
                ((MdxParams)InputParams).ForcedMeasures,
                ((MdxParams)InputParams).MembersCutoff,
                ((MdxParams)InputParams).IncludedEntities,
                ((MdxParams)InputParams).IsBW,
                ((MdxParams)InputParams).UseMembersCount,
                ((MdxParams)InputParams).JoinHierarchies,
                ((MdxParams)InputParams).CodeDescWidth,
                ((MdxParams)InputParams).CodeDescIncrement,
                ((MdxParams)InputParams).RollUpHierarchies,
                ((MdxParams)InputParams).CheckHierarchiesConsistency,
                ((MdxParams)InputParams).MembersToSample
                );
        }
    }

    /// <summary>
    /// Only ForcedMeasures and ForcedBaseEntities have lazy empty defaults. IncludedEntities,
    /// Connection and CubeName stay null until set, and the numeric fields default to zero.
    /// </summary>
    internal class MdxParams : ClientRequestParams
    {
        
        private List<string> m_ForcedMeasures;
        private List<string> m_ForcedBaseEntities;

        public bool CheckHierarchiesConsistency { get; set; }

        public short MembersToSample { get; set; }

        public short CodeDescWidth { get; set; }

        public short CodeDescIncrement { get; set; }

        public bool RollUpHierarchies { get; set; }

        public bool IsBW { get; set; }

        public bool UseMembersCount { get; set; }

        public bool JoinHierarchies { get; set; }

        public string Connection { get; set; }

        public string CubeName { get; set; }

        public bool EntitiesDefsMerge { get; set; }

        public bool EntitiesMembersMerge { get; set; }

        public int MembersCutoff { get; set; }

        public bool CubesDefsMerge { get; set; }

        /// <summary>
        /// Maps string keys to string lists. It has no default, so the federator receives null when
        /// it is not set.
        /// </summary>
        public Dictionary<string, List<string>> IncludedEntities { get; set; }

        public List<string> ForcedMeasures
        {
            get
            {
                // Reading creates and stores an empty list, so callers can Add to it directly and
                // the federator never gets null. Assigning null makes the next read create a new
                // empty list.
                return this.m_ForcedMeasures ?? (this.m_ForcedMeasures = new List<string>());
            }
            set
            {
                this.m_ForcedMeasures = value;
            }
        }

        public List<string> ForcedBaseEntities
        {
            get
            {
                // Follows the same lazy empty-list rule as ForcedMeasures.
                return this.m_ForcedBaseEntities ?? (this.m_ForcedBaseEntities = new List<string>());
            }
            set
            {
                this.m_ForcedBaseEntities = value;
            }
        }
        
    }

    

    /// <summary>
    /// The backing field is typed ProcedureDBVerifyParams, so the setter rejects other parameter
    /// types with InvalidCastException.
    /// </summary>
    internal class ProcedureDBVerifyAction : IServerAction
    {
        private ProcedureDBVerifyParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new ProcedureDBVerifyParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (ProcedureDBVerifyParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Optimize is false unless the caller sets it.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_DTBVerify(((ProcedureDBVerifyParams)InputParams).ClientRequest, ((ProcedureDBVerifyParams)InputParams).ProcedureDescription, ((ProcedureDBVerifyParams)InputParams).UserName, ((ProcedureDBVerifyParams)InputParams).Optimize);
        }
    }


    internal class ProcedureDBVerifyParams : ClientRequestParams
    {
        private bool m_Optimize;
        public bool Optimize
        {
            get
            {
                return m_Optimize;
            }
            set
            {
                m_Optimize = value;
            }
        }        
    }

    /// <summary>
    /// Implements IInputParameters directly, not ClientRequestParams, so it carries no request;
    /// LoadDatabaseProcedureAction builds one from DbName instead.
    /// </summary>
    internal class ProcedureParams : IInputParameters
    {
        private string m_Path;
        private string m_ProcedurePath;
        public string Path
        {
            get
            {
                return this.m_Path;
            }
            set
            {
                this.m_Path = value;
            }
        }
        public string ProcedurePath
        {
            get
            {
                return this.m_ProcedurePath;
            }
            set
            {
                this.m_ProcedurePath = value;
            }
        }

    }

    internal class LoadDatabaseProcedureAction : IServerAction
    {
        private ProcedureParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new ProcedureParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (ProcedureParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // ProcedurePath is passed before Path. Both are strings, so swapping them still
            // compiles. The engine result is wrapped in StringWrapper to fit the
            // IServerActionResponse return type.
            return new StringWrapper(BoardCommunicationLayer.BEngInterface.Current.PRO_LoadDatabaseProcedure(BoardSharedStructures.ClientRequest.CreateRequest(DbName), ((ProcedureParams)InputParams).ProcedurePath, ((ProcedureParams)InputParams).Path));
        }

    }

    /// <summary>
    /// Takes no parameters: the getter always returns null and the setter discards what it is
    /// given, so DbName alone drives the call.
    /// </summary>
    internal class GetDatabaseProceduresAction : IServerAction
    {
        public IInputParameters InputParams
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // DbName is passed twice, once inside the request built from it and once as a separate
            // argument. The returned strings are wrapped in a generic list wrapper.
            return new GenerciListWrapper<string>(BoardCommunicationLayer.BEngInterface.Current.PRO_GetDatabaseProcedures(BoardSharedStructures.ClientRequest.CreateRequest(DbName), DbName));
        }
    }

    internal class SaveDatabaseToDiskAction : IServerAction
    {

        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new SaveDatabaseToDiskParams());
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The filtered request is passed through an explicit ClientRequest cast. AllDatabases
            // is false unless the caller sets it.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_SavePendingChanges((ClientRequest)((SaveDatabaseToDiskParams)InputParams).ClientRequestWithFilters,
                ((SaveDatabaseToDiskParams)InputParams).ProcedureDescription,
                ((SaveDatabaseToDiskParams)InputParams).UserName,
                ((SaveDatabaseToDiskParams)InputParams).AllDatabases);
        }

    }

    internal class SaveDatabaseToDiskParams : ClientRequestWithFiltersParams
    {
        public bool AllDatabases { get; set; }
    }


    /// <summary>
    /// Opens a database and returns its data dictionary, combining a locally cached or deserialized
    /// copy with the server's reply. InputParams is an auto-property with no default, so it may be
    /// null. When it is set, it must be an AskDataDictionaryParameters, or the cast at the
    /// DoNotSerialize check throws.
    /// </summary>
    internal class AskDataDictionaryAction : IServerAction
    {

        public IInputParameters InputParams { get; set; }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Dictionaries already loaded in this context are keyed by database name; a hit skips
            // deserialization.
            Dictionary<string, DataDictionary> dicts = BoardContext.Current.GetLoadedDictionaries();
            DataDictionary dd;
            if (dicts.ContainsKey(DbName))
            {
                dd = dicts[DbName];
            }
            else
            {
                // On a miss, the code tries to deserialize a stored copy. Only a non-null result
                // is cached, so a failed load is tried again on the next call.
                dd = DataDictionary.Deserialize(DbName);
                if(dd!=null)
                    BoardContext.Current.SetDataDictionary(DbName, dd);
            }


            // The version sent is the local copy's CacheVersion, or empty when no copy was found.
            // The same request object is reused below for the second call.
            ClientRequest cr = ClientRequest.CreateRequest(DbName, "Client task", true, dd==null?string.Empty:dd.CacheVersion);
            ServerResponse response = BoardCommunicationLayer.BEngInterface.Current.DTB_OpenByName(cr);
            
            // With DoNotSerialize set, the first server response is returned unchanged, even if it
            // is null or has no dictionary, and none of the fallback below runs.
            if (InputParams != null && ((AskDataDictionaryParameters)InputParams).DoNotSerialize)
            {
                return response;
            }

            // If the response is null or has no dictionary, the code falls back to the local copy.
            // Security settings from the server reply are kept; they are read with ?. so a null
            // response gives null settings.
            if (response == null || response.DD == null)
            {
                var securitySettings = response?.DbSecuritySettings;
                response = new ServerResponse { DbSecuritySettings = securitySettings };
                // Any exception raised while assigning DD leaves it null, which leads to the
                // second request below.
                try
                {
                    response.DD = dd;
                }
                catch
                {
                    response.DD = null;
                }
                // Reached when no local dictionary existed or assigning it failed. The request is
                // sent again with an empty cache version. For example, with no cached or stored
                // copy and a first reply lacking DD, dd is null, the rebuilt response's DD is
                // null, and the second reply is returned even if it also lacks DD; only a null
                // second reply throws.
                if (response.DD == null)
                {
                    cr.CacheVersion = string.Empty;
                    response = BoardCommunicationLayer.BEngInterface.Current.DTB_OpenByName(cr);
                    if (response == null)
                    {
                        throw new BoardClientException(BoardUtilities.Globalization.Localize.Me("Cannot retrieve data dictionary from server."));
                    }
                }
            }
            return response;
        }
    }

    /// <summary>
    /// DoNotSerialize is the only option and defaults to false, so the fallback handling runs
    /// unless it is set.
    /// </summary>
    internal class AskDataDictionaryParameters : IInputParameters
    {
        private bool _doNotSerialize;
        public bool DoNotSerialize
        {
            get
            {
                return _doNotSerialize;
            }
            set
            {
                _doNotSerialize = value;
            }
        }
    }
    /// <summary>
    /// The backing field is typed ClearCubeParams, so the setter throws InvalidCastException for
    /// any other parameter type.
    /// </summary>
    internal class ClearCubeAction : IServerAction
    {
        private ClearCubeParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new ClearCubeParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (ClearCubeParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_ClearCube(((ClearCubeParams)InputParams).ClientRequestWithFilters, ((ClearCubeParams)InputParams).ProcedureDescription, ((ClearCubeParams)InputParams).UserName, ((ClearCubeParams)InputParams).CubeName, ((ClearCubeParams)InputParams).UseFilters);
        }
    }

    internal class ClearCubeParams : ClientRequestWithFiltersParams
    {
        public string CubeName { get; set; }
        public bool UseFilters { get; set; }
    }

    internal class ClearEntityAction : IServerAction
    {

        /// <summary>
        /// Typed backing field: assigning a different IInputParameters implementation fails at the
        /// setter.
        /// </summary>
        private ClearEntityParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new ClearEntityParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (ClearEntityParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BoardCommunicationLayer.BEngInterface.Current.FLW_ClearEntity(((ClearEntityParams)InputParams).ClientRequest, ((ClearEntityParams)InputParams).ProcedureDescription, ((ClearEntityParams)InputParams).UserName, ((ClearEntityParams)InputParams).EntityIdx);
        }

    }

    /// <summary>
    /// Uses the plain request rather than the filtered one. EntityIdx is 0 unless set.
    /// </summary>
    internal class ClearEntityParams : ClientRequestParams
    {
        private int m_entityIdx;
        public int EntityIdx
        {
            get { return m_entityIdx; }
            set { m_entityIdx = value; }
        }
    }

    internal class DataFlowAction : IServerAction
    {

        private DataFlowParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new DataFlowParams());
            }
            set
            {
                // The cast in the setter rejects other parameter types immediately; null is
                // accepted and replaced with a new default on the next read.
                this.m_InputParams = (DataFlowParams)value;
            }
        }


        public IServerActionResponse ServerFunctionCall(string DbName)
        {

            // The layout and the three flags follow the request, description and user.
            // LoopOverAllMembers, TryForceHBMPMode and BackCompatible are adjacent bools, so their
            // order matters and is not checked by the compiler.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_DataFlow(((DataFlowParams)InputParams).ClientRequestWithFilters, ((DataFlowParams)InputParams).ProcedureDescription, ((DataFlowParams)InputParams).UserName, ((DataFlowParams)InputParams).CoreLayout, ((DataFlowParams)InputParams).LoopOverAllMembers, ((DataFlowParams)InputParams).TryForceHBMPMode, ((DataFlowParams)InputParams).BackCompatible);
        }

    }

    internal class DataFlowParams : ClientRequestWithFiltersParams
    {
        public bool LoopOverAllMembers { get; set; }
        public CoreLayout CoreLayout { get; set; }
        public ClientFilters Filters { get; set; }
        public bool TryForceHBMPMode { get; set; }
        public bool BackCompatible { get; set; }
    }


    internal class NexelWriteBackAction : IServerAction
    {
        private NexelWriteBackParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams ?? (this.m_InputParams = new NexelWriteBackParams());
            }
            set
            {
                this.m_InputParams = (NexelWriteBackParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // ConfigurationName comes first, then the two configuration flags in declaration
            // order.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_NexelWriteBack(((NexelWriteBackParams)InputParams).ClientRequestWithFilters, 
                ((NexelWriteBackParams)InputParams).ProcedureDescription, 
                ((NexelWriteBackParams)InputParams).UserName,
                ((NexelWriteBackParams)InputParams).ConfigurationName,
                ((NexelWriteBackParams)InputParams).UseConfigurationPages,
                ((NexelWriteBackParams)InputParams).UseConfigurationSelections);
        }
    }

    internal class NexelWriteBackParams : ClientRequestWithFiltersParams
    {
        public string ConfigurationName { get; set; }
        public bool UseConfigurationPages { get; set; }
        public bool UseConfigurationSelections { get; set; }
    }

    internal class ProcedureDataReadAction : IServerAction
    {
        private DataReadParams m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new DataReadParams();
                }
                return this.m_InputParams;
            }
            set
            {
                // The cast means only DataReadParams, or null, can be assigned.
                this.m_InputParams = (DataReadParams)value;
            }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Nine values are forwarded positionally. ProtocolIdx precedes ProtocolType, and the
            // three trailing bools OnErrorStop, LogFileDo and UseFilters share a type, so
            // reordering them still compiles.
            return BoardCommunicationLayer.BEngInterface.Current.FLW_DataRead(((DataReadParams)InputParams).ClientRequestWithFilters, ((DataReadParams)InputParams).ProcedureDescription, ((DataReadParams)InputParams).UserName, ((DataReadParams)InputParams).ProtocolIdx, ((DataReadParams)InputParams).ProtocolType, ((DataReadParams)InputParams).FileName, ((DataReadParams)InputParams).OnErrorStop, ((DataReadParams)InputParams).LogFileDo, ((DataReadParams)InputParams).UseFilters);
        }
    }

    internal class DataReadParams : ClientRequestWithFiltersParams
    {
        public bool Execute { get; set; }
        public BoardUtilities.DataReadProtocolType ProtocolType { get; set; }
        public int ProtocolIdx { get; set; }
        public string FileName { get; set; }
        public bool OnErrorStop { get; set; }
        public bool LogFileDo { get; set; }
        public bool UseFilters { get; set; }
    }
}
