// Stand-in replacement for Castle ActiveRecord, written from the callers in NorviDor.DatabaseModels:
// the exceptions its calls throw (callers catch them only as Exception).
namespace Castle.ActiveRecord
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ActiveRecordException : Exception
    {
        public ActiveRecordException(string message) : base(message)
        {
        }

        public ActiveRecordException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected ActiveRecordException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>Thrown when FindByPrimaryKey finds no row.</summary>
    [Serializable]
    public class NotFoundException : ActiveRecordException
    {
        public NotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NotFoundException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
