// Stand-in for the BoardUtilities.Exceptions namespace of the product's other assemblies, which are not here.
using System;
using System.Runtime.Serialization;

namespace BoardUtilities.Exceptions
{
    [Serializable]
    public class BoardException : Exception
    {
        public BoardException(string message)
            : base(message)
        {
        }

        public BoardException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected BoardException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
