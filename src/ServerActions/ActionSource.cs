/*
 * Holds the context type and the id that identify where a server action comes from; the
 * constructor sets both, and the properties can change them later.
 */
using System;

namespace BoardServerInterface.ServerActions
{
    public class ActionSource
    {
        private Guid m_ID;
        private ContextType m_ContextType;

        public Guid ID
        {
            get { return m_ID; }
            set { m_ID = value; }
        }

        public ContextType ContextType
        {
            get { return m_ContextType; }
            set { m_ContextType = value; }
        }

        public ActionSource(ContextType contextType, Guid id)
        {
           m_ContextType = contextType; 
           m_ID = id;
        }
    }
}
