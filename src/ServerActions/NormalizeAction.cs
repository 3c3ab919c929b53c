/*
 * Three procedure actions share one parameter hierarchy: normalization of an entity, and bottom-up
 * or top-down relation adjustment. NormalizeParams adds the entity index to the inherited request,
 * description and user name. RelationsAdjustParams adds the implicit-relations flag. Each action
 * forwards its params unchanged to the matching FLW_ engine call.
 */
using BoardCommunicationLayer;
using BoardSharedStructures;


namespace BoardServerInterface.ServerActions
{
    class NormalizeAction : IServerAction
    {
        NormalizeParams m_InputParams;

        #region IServerAction implementation

        public IInputParameters InputParams {
            get {
                // Created empty on first read; the setter accepts only NormalizeParams or a
                // subclass.
                return m_InputParams ?? ( m_InputParams = new NormalizeParams() ) ;
            }
            set {
                m_InputParams =  (NormalizeParams) value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return  ( BEngInterface.Current.FLW_Normalize( ((NormalizeParams)InputParams).ClientRequest, ((NormalizeParams)InputParams).ProcedureDescription, 
                                                                                  ((NormalizeParams)InputParams).UserName, ((NormalizeParams)InputParams).EntityIdx));
        }

        #endregion
    }

    /// <summary>
    /// Stores its params in a NormalizeParams field but creates and accepts only
    /// RelationsAdjustParams. As a result, every cast in ServerFunctionCall succeeds for values set
    /// through InputParams.
    /// </summary>
    class RelationsBottomUpAdjustAction : IServerAction
    {
        NormalizeParams m_InputParams;

        #region IServerAction implementation

        public IInputParameters InputParams
        {
            get
            {
                return m_InputParams ?? (m_InputParams = new RelationsAdjustParams()); ;
            }
            set
            {
                // A plain NormalizeParams or any other type throws InvalidCastException here. Null
                // is accepted and replaced with empty RelationsAdjustParams on the next read.
                m_InputParams = (RelationsAdjustParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // EntityIdx is read through the base NormalizeParams cast, but it is the same object
            // as the RelationsAdjustParams used for the other arguments.
            return (BEngInterface.Current.FLW_RelationsBottomUpAdjust(((RelationsAdjustParams)InputParams).ClientRequest, ((RelationsAdjustParams)InputParams).ImplicitRelsRequired, ((RelationsAdjustParams)InputParams).ProcedureDescription,
                                                                                  ((RelationsAdjustParams)InputParams).UserName, ((NormalizeParams)InputParams).EntityIdx));
        }

        #endregion
    }

    /// <summary>
    /// Same as the bottom-up action except for the engine call, FLW_RelationsTopDownAdjust.
    /// </summary>
    class RelationsTopDownAdjustAction : IServerAction
    {
        NormalizeParams m_InputParams;

        #region IServerAction implementation

        public IInputParameters InputParams
        {
            get
            {
                return m_InputParams ?? (m_InputParams = new RelationsAdjustParams()); ;
            }
            set
            {
                m_InputParams = (RelationsAdjustParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return (BEngInterface.Current.FLW_RelationsTopDownAdjust(((RelationsAdjustParams)InputParams).ClientRequest, ((RelationsAdjustParams)InputParams).ImplicitRelsRequired, ((RelationsAdjustParams)InputParams).ProcedureDescription,
                                                                                  ((RelationsAdjustParams)InputParams).UserName, ((NormalizeParams)InputParams).EntityIdx));
        }

        #endregion
    }

    /// <summary>
    /// Base arguments for the normalize and relation-adjust actions; the entity index is 0 until
    /// set.
    /// </summary>
    class NormalizeParams : ClientRequestParams
    {
        #region Private data
        private int m_entityIdx;
        #endregion

        #region Properties
        public int EntityIdx
        {
            get { return m_entityIdx; }
            set { m_entityIdx = value; }
        }
        #endregion
    }

    /// <summary>
    /// Extends the normalize arguments with the implicit-relations flag, which is false until set.
    /// </summary>
    class RelationsAdjustParams : NormalizeParams
    {
        #region Private data
        bool m_ImplicitRelsRequired;
        #endregion

        #region Properties
        public bool ImplicitRelsRequired
        {
            get { return m_ImplicitRelsRequired; }
            set { m_ImplicitRelsRequired = value; }
        }
        #endregion


    }

}
