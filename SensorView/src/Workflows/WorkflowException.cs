using System;
using System.Runtime.Serialization;

namespace SensorView.Workflows
{
    /// <summary>
    ///     The exception that is thrown when a workflow task encountered an error.
    /// </summary>
    [Serializable]
    public class WorkflowException : Exception
    {
        /// <summary>
        /// Standard exception constructors; the protected one lets the Serializable attribute
        /// deserialize instances across boundaries.
        /// </summary>
        public WorkflowException()
        {
        }

        public WorkflowException(string message)
            : base(message)
        {
        }

        public WorkflowException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected WorkflowException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
