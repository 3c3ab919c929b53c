/*
 * Cube migration and expression saving, each forwarding its parameters with a ClientRequest built
 * from DbName to BEngInterface.Current. Both getters create default parameters on first read.
 */
using System;
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions.Workspace
{
    internal class MigrateCubesAction : IServerAction
    {
        private IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (_inputParams == null)
                {
                    _inputParams = new MigrateCubesParams();
                }
                return _inputParams;
            }
            set
            {
                // Assigning any IInputParameters type other than MigrateCubesParams throws
                // InvalidCastException here.
                _inputParams = (MigrateCubesParams)value;
            }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.DTB_CubesMigrate(ClientRequest.CreateRequest(DbName), ((MigrateCubesParams)InputParams).ExtractCubes);
        }
    }
    internal class MigrateCubesParams : IInputParameters
    {
        private bool _ExtractCubes;
        public bool ExtractCubes
        {
            get
            {
                return _ExtractCubes;
            }
            set
            {
                _ExtractCubes = value;
            }
        }
    }

    #region SaveExpression
    internal class SaveExpressionAction : IServerAction
    {
        private IInputParameters _inputParams;
        public IInputParameters InputParams
        {
            get
            {
                return _inputParams ?? (_inputParams = new SaveExpressionParams());
            }
            set
            {
                _inputParams = value;
            }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // CoreLayout has no default and is forwarded as null when unset.
            return BEngInterface.Current.DTB_ExpressionSave(ClientRequest.CreateRequest(DbName), ((SaveExpressionParams)InputParams).CoreLayout, ((SaveExpressionParams)InputParams).BlockID);
        }
    }
    internal class SaveExpressionParams : IInputParameters
    {
        public CoreLayout CoreLayout { get; set; }
        public Guid BlockID { get; set; }
    }
    #endregion SaveExpression
}
