/*
 * Saves two kinds of customization, a toolbox and a set of colors, through BEngInterface.Current.
 * Each action sends a request built from the database name together with a value taken from its
 * own parameter object, and wraps the boolean answer in a BoolWrapper. A caller fills the
 * parameters through InputParams before calling ServerFunctionCall.
 */
using System;
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
	class SaveToolboxCustomizationAction : IServerAction
	{
		#region IServerAction Membri di

        private IInputParameters m_InputParams = null;

		public IInputParameters InputParams
		{
			get
			{
                // The parameter object is created on first read, so a caller can fill the default
                // instance in place. The setter casts instead, so a value of another type throws
                // InvalidCastException when it is assigned.
                if (this.m_InputParams == null)
                    this.m_InputParams = new ToolboxCustomizationParams();

                return this.m_InputParams; 
			}
			set
			{
				this.m_InputParams = (ToolboxCustomizationParams)value;
			}
		}

		public IServerActionResponse ServerFunctionCall(string DbName)
		{
            // This reads the field rather than the property, so InputParams must have been read or
            // assigned before this call.
            return new BoolWrapper(BEngInterface.Current.NET_SaveToolboxCustomization(ClientRequest.CreateRequest(DbName), ((ToolboxCustomizationParams)m_InputParams).Toolbox));
		}

		#endregion

	}

    /// <summary>
    /// Colors is null until it is set, and it is passed to the engine as is.
    /// </summary>
    class ColorCustomizationParams : IInputParameters
    {
        private String _Colors = null;

        public String Colors
        {
            get { return _Colors; }
            set { _Colors = value; }
        }

    }

    class SaveColorCustomizationAction : IServerAction
    {
        #region IServerAction Membri di

        private IInputParameters m_InputParams = null;

        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                    this.m_InputParams = new ColorCustomizationParams();

                return this.m_InputParams;
            }
            set
            {
                this.m_InputParams = (ColorCustomizationParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return new BoolWrapper(BEngInterface.Current.NET_SaveColorCustomization(ClientRequest.CreateRequest(DbName), ((ColorCustomizationParams)m_InputParams).Colors));
        }

        #endregion

    }
}
