/*
 * Loads and saves rules through BEngInterface.Current. LoadRulesAction sends only a request built
 * from the database name. SetRulesAction also sends the RulesXmlList held in its RulesParams. Both
 * return the engine's response unwrapped.
 */
using BoardSharedStructures;
using BoardCommunicationLayer;

namespace BoardServerInterface.ServerActions
{
    class RulesParams : IInputParameters
    {
        private RulesXmlList m_RulesList;

        public RulesXmlList RulesList
        {
            get { return m_RulesList; }
            set { m_RulesList = value; }
        }

    }

    /// <summary>
    /// InputParams is still created lazily and cast on set, but ServerFunctionCall never reads it,
    /// so loading needs no parameters.
    /// </summary>
    class LoadRulesAction : IServerAction
    {

        #region IServerAction Membri di

        private IInputParameters m_InputParams = null;
        
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                    this.m_InputParams = new RulesParams();

                return this.m_InputParams;  
            }
            set 
            {
                // The cast rejects any type other than RulesParams with InvalidCastException. Null
                // passes the cast and makes the getter create a fresh RulesParams on the next
                // read.
                this.m_InputParams = (RulesParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            return BEngInterface.Current.DTB_RulesLoad(ClientRequest.CreateRequest(DbName));
        }

        #endregion

    }

    class SetRulesAction : IServerAction
    {

        #region IServerAction Membri di

        private IInputParameters m_InputParams = null;
        
        public IInputParameters InputParams
        {
            get
            {
                if (this.m_InputParams == null)
                    this.m_InputParams = new RulesParams();

                return this.m_InputParams;  
            }
            set 
            {
                this.m_InputParams = (RulesParams)value;
            }
        }

        public IServerActionResponse ServerFunctionCall(string DbName)
        {
            // This reads the field directly, so InputParams must be read or assigned before this
            // call for RulesList to be reachable.
            return BEngInterface.Current.DTB_RulesSave(ClientRequest.CreateRequest(DbName), ((RulesParams)this.m_InputParams).RulesList);
        }

        #endregion

    }
}
