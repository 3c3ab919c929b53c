/*
 * Two server actions send a single layout to the engine together with the screen's filters: one
 * renders it to a spread and one to a pivot table. Both read their arguments from a lazily created
 * ExecuteLayoutParams. Both build a ClientRequestWithFilters from the filters, screen name,
 * capsule path and screen ID. Only the spread variant labels the request and marks whether the
 * layout is the one open in the Nexel designer.
 */
using System;
using BoardUtilities;
using BoardSharedStructures;
using BoardCommunicationLayer;
using BoardBaseClasses;


namespace BoardServerInterface.ServerActions
{
	class ExecuteLayoutAction : ServerActionWithSource
	{
		#region Private Data

		/// <summary>
		/// Null until InputParams is first read or set.
		/// </summary>
		ExecuteLayoutParams m_InputParams;

		#endregion


		#region ServerActionWithSource

        public override IInputParameters InputParams
		{
			get 
			{ 
				// Creates empty params on first read, so a caller can cast the getter's result and
				// fill it in without assigning first.
				return m_InputParams ?? ( m_InputParams = new ExecuteLayoutParams( ) );
			}
			set
			{
                // Throws InvalidCastException for any other parameter type. Assigning null makes
                // the next read create fresh empty params.
                m_InputParams = ( ExecuteLayoutParams )value;
			}
		}

		#endregion

		#region IServerAction

		public override IServerActionResponse ServerFunctionCall( string DbName )
		{
			ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest( DbName,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).Filters,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).ScreenName,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).CapsulePath,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).ScreenID );
            request.TaskDescription = "Layout";
            Guid controlId = ( ( ExecuteLayoutParams )InputParams ).ControlID;
            // True only when a layout is open in the designer and it is this action's control.
            // Example: if the designer holds control A and ControlID is A, the result is true; if
            // ControlID is B, or the designer has no value, it is false.
            request.IsNexelDesigner = ( ( BoardContext.Current.CurrentLayoutOnNexelDesigner.HasValue ) && ( BoardContext.Current.CurrentLayoutOnNexelDesigner.Value == controlId ) );
            return BEngInterface.Current.NET_LayoutToSpread( request,
                                                             ( ( ExecuteLayoutParams )InputParams ).CoreLayout,
                                                             ( ( ExecuteLayoutParams )InputParams ).ControlID );
		}

		#endregion
	}

    class ExecuteLayoutActionPivotTable : ServerActionWithSource
    {
        #region Private Data

        ExecuteLayoutParams m_InputParams;
        #endregion

        #region ServerActionWithSource

        public override IInputParameters InputParams
        {
            get
            {
                if ( m_InputParams == null )
                {
                    m_InputParams = new ExecuteLayoutParams( );
                }

                return m_InputParams;
            }
            set
            {
                m_InputParams = ( ExecuteLayoutParams )value;
            }
        }

        #endregion

        #region IServerAction

        public override IServerActionResponse ServerFunctionCall( string DbName )
        {
            ClientRequestWithFilters request = ClientRequestWithFilters.CreateRequest( DbName,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).Filters,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).ScreenName,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).CapsulePath,
                                                                                       ( ( ExecuteLayoutParams )InputParams ).ScreenID );
            // Unlike the spread variant, this passes Guid.Empty instead of the control ID and sets
            // neither TaskDescription nor IsNexelDesigner.
            return BEngInterface.Current.NET_LayoutToPivotTable( request,
                                                                 ( ( ExecuteLayoutParams )InputParams ).CoreLayout,
                                                                 System.Guid.Empty );
        }

        #endregion
    }
}
