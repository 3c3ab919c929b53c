/*
 * Deletes, copies and clears cubes and defines cube groups. Each action forwards its parameters to
 * one BEngInterface.Current call with a request built from the database name, and returns the
 * engine's response unwrapped. Parameters are created lazily on first read of InputParams and read
 * back through the property. A call with nothing set therefore sends the defaults: null names,
 * cubes and lists, and false flags. Three of the four setters cast to the action's parameter type
 * and so reject other types at assignment. CubesClearAllAction stores any value and fails only
 * when ServerFunctionCall casts it.
 */
using System;
using System.Collections.Generic;
using BoardCommunicationLayer;
using BoardSharedStructures;
using BoardSharedStructures.DBManagement;
using BoardServerInterface.ServerActions;

namespace BoardServerInterface.ServerActions.Workspace
{
	class CubeDeleteAction : IServerAction
	{

		#region IServerAction Membri di

        private IInputParameters _inputParams = null;

		public IInputParameters InputParams
		{
			get
			{
                if (this._inputParams == null)
                    this._inputParams = new CubeDeleteParams();

                return this._inputParams;
			}
			set
			{
				this._inputParams = (CubeDeleteParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall(string DbName)
		{	
			// CubeName and GroupList come from the same cached parameter object. GroupList is
			// passed as given, null included.
			return BEngInterface.Current.DTB_CubeDelete(ClientRequest.CreateRequest(DbName), ((CubeDeleteParams)InputParams).CubeName,  ((CubeDeleteParams)InputParams).GroupList);
		}

		#endregion

	}
    
    /// <summary>
    /// Names the cube by string, together with the groups passed to the delete call.
    /// </summary>
    class CubeDeleteParams : IInputParameters
    {
        private string _cubeName = null;
        private List<DB_Group> _groupList = null;

        public string CubeName
        {
            get { return _cubeName; }
            set { _cubeName = value; }
        }
        
        public List<DB_Group> GroupList
        {
            get { return _groupList; }
            set { _groupList = value; }
        }
    }

	class CubeCopyAction : IServerAction
	{

		#region IServerAction Membri di

        private IInputParameters _inputParams = null;

		public IInputParameters InputParams
		{
			get
			{
                if (this._inputParams == null)
                    this._inputParams = new CubeCopyParams();

                return this._inputParams;
			}
			set
			{
				this._inputParams = (CubeCopyParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall(string DbName)
		{	
			// Arguments go in the order source cube, target cube, groups, then the two flags. The
			// flags default to false when unset.
			return BEngInterface.Current.DTB_CubeCopy(ClientRequest.CreateRequest(DbName), ((CubeCopyParams)InputParams).CubeFrom, ((CubeCopyParams)InputParams).CubeTo, ((CubeCopyParams)InputParams).GroupList, ((CubeCopyParams)InputParams).BeamCalling, ((CubeCopyParams)InputParams).BeamAutoComplete);
		}

		#endregion

	}

	/// <summary>
	/// CubeFrom and CubeTo are Cube objects, unlike CubeDeleteParams, which names its cube by a
	/// string.
	/// </summary>
	class CubeCopyParams : IInputParameters
	{
        private Cube _cubeFrom = null;
        private Cube _cubeTo = null;
        private List<DB_Group> _groupList = null;

        public Cube CubeFrom
        {
            get { return _cubeFrom; }
            set { _cubeFrom = value; }
        }

        public Cube CubeTo
        {
            get { return _cubeTo; }
            set { _cubeTo = value; }
        }

        public List<DB_Group> GroupList
        {
            get { return _groupList; }
            set { _groupList = value; }
        }

        public Boolean BeamCalling
        {
            get;
            set;
        }

        public Boolean BeamAutoComplete
        {
            get;
            set;
        }
	}

	/// <summary>
	/// Sends only a group list. Because the list is read through the property, an unset list goes
	/// to the engine as null.
	/// </summary>
	class CubeGroupsDefineAction : IServerAction
	{

		#region IServerAction Membri di

        private IInputParameters _inputParams = null;

		public IInputParameters InputParams
		{
			get
			{
                if (this._inputParams == null)
                    this._inputParams = new CubeGroupsDefineParams();

                return this._inputParams;
			}
			set
			{
				this._inputParams = (CubeGroupsDefineParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall(string DbName)
		{	
			return BEngInterface.Current.DTB_CubeGroupsDefine(ClientRequest.CreateRequest(DbName), ((CubeGroupsDefineParams)InputParams).GroupList);
		}

		#endregion

	}

	class CubeGroupsDefineParams : IInputParameters
	{
        private List<DB_Group> _groupList = null;

        public List<DB_Group> GroupList
        {
            get { return _groupList; }
            set { _groupList = value; }
        }
	}

	class CubesClearAllParams : IInputParameters
	{
		/// <summary>
		/// PageSize is passed straight to DTB_CubesClearAll. Left unset, it holds the default value
		/// of its type.
		/// </summary>
		public BoardUtilities.PageSize PageSize {get;set;}
    }

	class CubesClearAllAction : IServerAction
	{

		#region IServerAction Membri di

        private IInputParameters _inputParams = null;

		public IInputParameters InputParams
		{
			get
			{
                if (this._inputParams == null)
                    this._inputParams = new CubesClearAllParams();

                return this._inputParams;
			}
			set
			{
				this._inputParams = value;
			}
		}

		public IServerActionResponse ServerFunctionCall(string DbName)
		{	
			// Only the page size is sent besides the request; no cube name or group list is
			// involved in clearing.
			return BEngInterface.Current.DTB_CubesClearAll(ClientRequest.CreateRequest(DbName),((CubesClearAllParams)InputParams).PageSize);
		}

		#endregion

	}

}
