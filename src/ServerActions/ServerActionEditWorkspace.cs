/*
 * Workspace editing actions, covering entity replication, entity row formats, new elements,
 * element descriptions and batch file listing. Each action pairs an IInputParameters holder with
 * one call on BEngInterface.Current and builds its ClientRequest from DbName instead of carrying
 * one in the parameters. Most getters create default parameters on first read.
 */
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    #region ReplicateEntity

    internal class ReplicateEntityAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new ReplicateEntityParams();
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
            // The ClientRequest is built from DbName here; the parameters supply only the entity
            // index.
            return BoardCommunicationLayer.BEngInterface.Current.DTB_Replicate(ClientRequest.CreateRequest(DbName), ((ReplicateEntityParams)InputParams).EntityIdx);
        }
    }

    /// <summary>
    /// Not derived from the request parameter bases. EntityIdx is 0 unless set.
    /// </summary>
    internal class ReplicateEntityParams : IInputParameters
    {
        public int EntityIdx { get; set; }
    }

    #endregion ReplicateEntity

    #region EntityRowsFormatDelete

    internal class EntityRowsFormatDeleteAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new EntityRowsFormatDeleteParams()); } set { this.m_InputParams = value; }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the backing field directly instead of InputParams, so the lazy default is
            // bypassed. InputParams must have been read or assigned before this call, or the field
            // is still null.
            return BoardCommunicationLayer.BEngInterface.Current.DTB_EntityRowsFormatDelete(ClientRequest.CreateRequest(DbName), ((EntityRowsFormatDeleteParams)this.m_InputParams).EntityIdx, ((EntityRowsFormatDeleteParams)this.m_InputParams).StyleName);
        }
    }

    internal class EntityRowsFormatDeleteParams : IInputParameters
    {
        public string StyleName { get; set; }
        public int EntityIdx { get; set; }
    }

    #endregion EntityRowsFormatDelete

    #region EntityRowsFormatSave

    internal class EntityRowsFormatSaveAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get { return this.m_InputParams ?? (this.m_InputParams = new EntityRowsFormatSaveParams()); } set { this.m_InputParams = value; }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The same precondition holds here: this reads the field, not the property. RowsFormat
            // and IsDefault follow the inherited EntityIdx and StyleName.
            return BoardCommunicationLayer.BEngInterface.Current.DTB_EntityRowsFormatSave(ClientRequest.CreateRequest(DbName), ((EntityRowsFormatSaveParams)this.m_InputParams).EntityIdx, ((EntityRowsFormatSaveParams)this.m_InputParams).StyleName, ((EntityRowsFormatSaveParams)this.m_InputParams).RowsFormat, ((EntityRowsFormatSaveParams)this.m_InputParams).IsDefault);
        }
    }

    /// <summary>
    /// Inherits StyleName and EntityIdx from the delete parameters, and adds the row formats keyed
    /// by int plus a default flag.
    /// </summary>
    internal class EntityRowsFormatSaveParams : EntityRowsFormatDeleteParams
    {
        public BoardUtilities.GenericSerializableHashtable<int, RowFormat> RowsFormat { get; set; }
        public bool IsDefault { get; set; }
    }

    #endregion EntityRowsFormatSave


    #region InsertNewElement

    internal class InsertNewElementAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new InsertNewElementActionParams();
                }
                return this.m_InputParams;
            }
            set
            {
                // The field is typed IInputParameters, but this cast makes assigning any other
                // type throw InvalidCastException at once.
                this.m_InputParams = (InsertNewElementActionParams)value;
            }
        }
        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // Reads the field directly, so InputParams must have been read or assigned first.
            return BoardCommunicationLayer.BEngInterface.Current.ATO_ElementSave(ClientRequest.CreateRequest(DbName), ((InsertNewElementActionParams)this.m_InputParams).Elements);
        }
    }

    internal class InsertNewElementActionParams : IInputParameters
    {
        public ATONewElement Elements { get; set; }
    }

    #endregion InsertNewElement

    #region EditElementDescriptionAction
    internal class EditElementDescriptionActionParams : IInputParameters
    {
        public int ElementIdx { get; set; }
        public int EntityIdx { get; set; }
        public string Description { get; set; }
    }

    internal class EditElementDescriptionAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                {
                    this.m_InputParams = new EditElementDescriptionActionParams();
                }
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (EditElementDescriptionActionParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // The same field-read precondition applies. EntityIdx is passed before ElementIdx, and
            // both are ints, so swapping them still compiles.
            return BoardCommunicationLayer.BEngInterface.Current.ATO_ElementDescritionSave(ClientRequest.CreateRequest(DbName), ((EditElementDescriptionActionParams)this.m_InputParams).EntityIdx, ((EditElementDescriptionActionParams)this.m_InputParams).ElementIdx, ((EditElementDescriptionActionParams)this.m_InputParams).Description);
        }
    }
    #endregion EditElementDescriptionAction

    #region GetBatchFilesAction
    /// <summary>
    /// Has no default: the getter returns whatever was assigned, possibly null. ServerFunctionCall
    /// does not use it and relies on DbName only.
    /// </summary>
    internal class GetBatchFilesAction : IServerAction
    {
        private IInputParameters m_InputParams;
        public IInputParameters InputParams
        {
            get
            {
                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new GenerciListWrapper<DataReaderFile>(BoardCommunicationLayer.BEngInterface.Current.PRO_GetBatchFiles(ClientRequest.CreateRequest(DbName)));
        }
    }
    #endregion GetBatchFilesAction
   
    #region ToolboxCustomizationAction
    internal class ToolboxCustomizationParams : IInputParameters
    {
        private string _Toolbox;
        public string Toolbox
        {
            get
            {
                return _Toolbox;
            }
            set
            {
                _Toolbox = value;
            }
        }
    }

    #endregion ToolboxCustomizationAction
}
