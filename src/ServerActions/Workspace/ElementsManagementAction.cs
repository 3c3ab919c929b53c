using BoardCommunicationLayer;
using BoardSharedStructures;
using System.Collections.Generic;
using BoardUtilities;
using System.Linq;
using System;

namespace BoardServerInterface.ServerActions.Workspace
{
    /// <summary>
    /// Administrates the elements - aka categories of a  dimension
    /// </summary>
    internal class ElementsManagementAction : IServerAction
    {
        IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            // The cast makes a wrong parameter type fail here, at assignment, rather than later in
            // ServerFunctionCall. Assigning null is allowed, and the getter then recreates empty
            // parameters.
            set { _inputParams = (ElementsManagementParams)value; }
            get 
            { 
                if (_inputParams == null) { _inputParams = new ElementsManagementParams(); }
                return _inputParams; 
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            ClientRequest request = ClientRequest.CreateRequest(DbName);

            // This goes through the property, so it works even if no parameters were ever
            // assigned. In that case an empty change list is sent for entity index 0.
            return BEngInterface.Current.DTB_EntityElementsSet(request,
               ((ElementsManagementParams)InputParams).EntityIdx,
               ((ElementsManagementParams)InputParams).ElementsChanges);
        }
    }

    /// <summary>
    /// Serializable class that stores:<br/>
    /// - Entity index<br/>
    /// - <see cref="Element"/> changes
    /// </summary>
    public class ElementsManagementParams: IInputParameters
    {
        int _entityIdx;
        /// <summary>
        /// Each pair couples an element with the action to apply to it.
        /// </summary>
        List<TypedPair<Element, DBActionEnum>> _elementsChanges;

        /// <summary>
        /// Gets or sets (board) index of the <see cref="Entity"/>
        /// </summary>
        public int EntityIdx
        {
            set { _entityIdx = value; }
            get { return _entityIdx; }
        }

        /// <summary>
        /// Gets or sets the list of <see cref="Element"/>s to be added, updated or removed; in case of add or update, <see cref="Board_DB_RECORD.UID"/> property is overridden with index by the server.
        /// </summary>
        public List<TypedPair<Element, DBActionEnum>> ElementsChanges
        {
            set { _elementsChanges = value; }
            get 
            {
                // The list is created lazily, so callers can add to ElementsChanges without first
                // assigning a list. After the list is set to null, the next read gives a fresh
                // empty list.
                if (_elementsChanges == null) { _elementsChanges = new List<TypedPair<Element, DBActionEnum>>(); }
                return _elementsChanges; 
            }
        }
    }

    /// <summary>
    /// Removes all cubes from the given entity
    /// </summary>
    internal class EntitiesClearAllAction : IServerAction
    {
        IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            set { _inputParams = value; }
            get 
            {
                // The default parameters carry the default PageSize of CubesClearAllParams.
                if (_inputParams == null) { _inputParams = new CubesClearAllParams(); }
                return _inputParams;
                }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {                       
            ClientRequest request = ClientRequest.CreateRequest(DbName);
            // Only PageSize is sent. The action carries no entity index of its own.
            return BEngInterface.Current.DTB_EntitiesClearAll(request, ((CubesClearAllParams)InputParams).PageSize);
        }
    }

    /// <summary>
    /// Maximizes the Item Nr of every <see cref="Cube"/>
    /// </summary>
    internal class MaximizeItemNrAction : IServerAction
    {
        IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (_inputParams == null) { _inputParams = new MaximizeItemNrParams(); }
                return _inputParams;    
            }
            set { _inputParams = value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            ClientRequest clientRequest = ClientRequest.CreateRequest(DbName);
            // This text labels the server task, so it stays the same for every call.
            clientRequest.TaskDescription = "Maximize Item Nr.";

            // The multiplier defaults to 0 when the parameters were never set.
            return BEngInterface.Current.DTB_MaxItemNrMaximize(clientRequest, ((MaximizeItemNrParams)InputParams).Multiplier);
        }
    }

    /// <summary>
    /// Serializable class that stores the <see cref="float"/> Multiplier
    /// </summary>
    internal class MaximizeItemNrParams : IInputParameters
    {
        /// <summary>
        /// This is sent to the server unchanged, with no range check on the client.
        /// </summary>
        public float Multiplier { set; get; }
    }

    /// <summary>
    /// Creates/Modifies/Removes the Entities Definitions<br/>
    /// Note: <see cref="Entity.Type"/> is an action enum:<br/>
    /// - <see cref="CoreEntityTypeEnum.Dimension"/> => creates/modifies core dimension<br/>
    /// - <see cref="CoreEntityTypeEnum.OLAPDimension"/> => creates/modifies olap dimension<br/>
    /// - <see cref="CoreEntityTypeEnum.Literal"/> => creates/modifies library<br/>
    /// - <see cref="CoreEntityTypeEnum.None"/> => removes Entity
    /// </summary>
    internal class EntitiesManagementAction : IServerAction
    {
        IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (m_InputParams == null) { m_InputParams = new EntitiesManagementParams(); }
                return m_InputParams;
            }
            // The cast rejects other parameter types as soon as they are assigned.
            set { m_InputParams = (EntitiesManagementParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // All four collections go through the property, so empty parameters send empty groups,
            // no changes, a cut off of 0 and a booster of false.
            return BEngInterface.Current.DTB_EntitiesDefinitionSet(ClientRequest.CreateRequest(DbName),
                ((EntitiesManagementParams)InputParams).GroupList,
                ((EntitiesManagementParams)InputParams).EntitiesChanged,
                ((EntitiesManagementParams)InputParams).EntitiesCutOff,
                ((EntitiesManagementParams)InputParams).EntitiesBooster);
        }
    }

    /// <summary>
    /// Stores the changes:<br/>
    /// - <see cref="EntitiesCutOff"/> the cut off<br/>
    /// - <see cref="EntitiesBooster"/> boolean that notifies if the booster of entities was changed<br/>
    /// - <see cref="EntitiesChanged"/> <see cref="CoreEntity"/> changes (Add, Update or Delete)
    /// </summary>
    public class EntitiesManagementParams: IInputParameters
    {
        int _entitiesCutOff;
        bool _entitiesBooster;
        /// <summary>
        /// Each key is an entity, and its value is the action to apply to it. Because this is a
        /// hashtable, each entity appears at most once per request.
        /// </summary>
        GenericSerializableHashtable<CoreEntity, DBActionEnum> _entitiesChanged;
        List<BoardSharedStructures.DBManagement.DB_Group> _groupList;

        /// <summary>
        /// Gets or sets the cut off
        /// </summary>
        public int EntitiesCutOff
        {
            get { return _entitiesCutOff; }
            set { _entitiesCutOff = value; }
        }
        
        /// <summary>
        /// Gets or sets a boolean that notifies if the booster of entities was changed
        /// </summary>
        public bool EntitiesBooster
        {
            get { return _entitiesBooster; }
            set { _entitiesBooster = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="CoreEntity"/> changes
        /// </summary>
        public GenericSerializableHashtable<CoreEntity, DBActionEnum> EntitiesChanged
        {
            get 
            {
                // The hashtable is created lazily, so entries can be added without assigning it
                // first.
                if (_entitiesChanged == null) { _entitiesChanged = new GenericSerializableHashtable<CoreEntity, DBActionEnum>(); }
                return _entitiesChanged; 
            }
            set { _entitiesChanged = value; }
        }

        public List<BoardSharedStructures.DBManagement.DB_Group> GroupList
        {
            get
            {
                // The list is created lazily, so groups can be added directly.
                if (_groupList == null) { _groupList = new List<BoardSharedStructures.DBManagement.DB_Group>(); }
                return _groupList;
            }
            set { _groupList = value; }
        }
    }

    /// <summary>
    /// Defines the cube considering the versions:<br/>
    /// - there are four modes to define the collection of versions:<br/>
    /// - <see cref="CubeVersionsCreationMode.EmptyCollection"/> => removes all versions from Cube<br/>
    /// - <see cref="CubeVersionsCreationMode.RemoveAllAndCreateOne"/> =>  removes all versions from Cube and creates a new one that intersects with the time range<br/>
    /// - <see cref="CubeVersionsCreationMode.AlignToTimeRange"/> => extrapolates versions to fulfil the time range<br/>
    /// - <see cref="CubeVersionsCreationMode.DoNotAlignToTimeRange"/> => keeps versions; checks they intersect with the time range
    /// </summary>    
    internal class CubeDefineAction : IServerAction
    {
        IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            // The default parameters hold a null Cube, the default mode and a null GroupList.
            // These are sent as they are if nothing is assigned.
            get { if (_inputParams == null) { _inputParams = new CubeDefineParams(); } return _inputParams; }
            // Assigning a type other than CubeDefineParams throws here.
            set { _inputParams = (CubeDefineParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The argument order matches the server signature. The two Beam flags go last.
            return BEngInterface.Current.DTB_CubeDefine(ClientRequest.CreateRequest(DbName),
                ((CubeDefineParams)InputParams).Cube, 
                ((CubeDefineParams)InputParams).CubeVersionsCreationMode,
                ((CubeDefineParams)InputParams).GroupList,
                ((CubeDefineParams)InputParams).BeamCalling,
                ((CubeDefineParams)InputParams).BeamAutoComplete
                );
        }
    }

    /// <summary>
    /// Serializable class that stores:<br/>
    /// - <see cref="Cube"/><br/>
    /// - <see cref="CubeVersionsCreationMode"/>
    /// </summary>
    internal class CubeDefineParams: IInputParameters
    {
        /// <summary>
        /// Gets or sets the <see cref="Cube"/> that is going to be defined.
        /// </summary>
        public Cube Cube { set; get; }

        /// <summary>
        /// Gets or sets the <see cref="CubeVersionsCreationMode"/>.
        /// </summary>
        public CubeVersionsCreationMode CubeVersionsCreationMode { set; get; }

        /// <summary>
        /// Unlike the lists in EntitiesManagementParams, this list is not created lazily and may be
        /// null.
        /// </summary>
        public List<BoardSharedStructures.DBManagement.DB_Group> GroupList { get; set; }

        public bool BeamCalling { get; set; }
        public bool BeamAutoComplete { get; set; }
    }

    /// <summary>
    /// Defines the relation between <see cref="RelationDefineParams.LessEntityIdx"/> and <see cref="RelationDefineParams.MoreEntitiesIdx"/>
    /// </summary>
    internal class RelationDefineAction : IServerAction
    {
        IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            get 
            {
                if (_inputParams == null) { _inputParams = new RelationDefineParams(); } return _inputParams;
            }
            // Assigning the wrong parameter type throws at assignment.
            set { _inputParams = (RelationDefineParams)value; }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // With default parameters this sends index 0 and an empty list.
            return BEngInterface.Current.DTB_RelationDefine(ClientRequest.CreateRequest(DbName), ((RelationDefineParams)InputParams).LessEntityIdx, ((RelationDefineParams)InputParams).MoreEntitiesIdx);
        }
    }

    /// <summary>
    /// Serializable class that stores the <see cref="LessEntityIdx"/> and <see cref="MoreEntitiesIdx"/> indexes list
    /// </summary>
    internal class RelationDefineParams : IInputParameters
    {
        int _lessEntityIdx;
        List<int> _moreEntitiesIdx;

        /// <summary>
        /// Gets or sets the Index of the less <see cref="Entity"/>>
        /// </summary>
        public int LessEntityIdx
        {
            set { _lessEntityIdx = value; }
            get { return _lessEntityIdx; }
        }
        /// <summary>
        /// Gets or sets the Index list of the more <see cref="Entity"></see>
        /// </summary>
        public List<int> MoreEntitiesIdx
        {
            set { _moreEntitiesIdx = value; }
            get 
            {
                // The list is created lazily, so indexes can be appended directly. Duplicates are
                // not removed here.
                if (_moreEntitiesIdx == null) { _moreEntitiesIdx = new List<int>(); }
                return _moreEntitiesIdx; 
            }
        }
    }
}
