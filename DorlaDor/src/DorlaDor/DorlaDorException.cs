/*
 * Defines the exception raised when a controller operation fails. Besides the message, it carries
 * the Nlc error code and an extended code, filled from an Nlc.Result or given directly.
 */
using System;
using System.Runtime.Serialization;

namespace DorlaDor
{
    public class DorlaDorException : Exception
    {
        private readonly Nlc.NlcErrorCode errorCode;
        private readonly uint exErrorCode;

        /// <summary>
        /// The message comes from result.getError(), and both codes are read from the same result
        /// object.
        /// </summary>
        public DorlaDorException(Nlc.Result result) : base(result.getError())
        {
            errorCode = result.getErrorCode();
            exErrorCode = result.getExErrorCode();
        }

        public DorlaDorException(Nlc.NlcErrorCode errorCode, uint exErrorCode, string errorString) : base(errorString)
        {
            this.errorCode = errorCode;
            this.exErrorCode = exErrorCode;
        }

        /// <summary>
        /// Constructors that take no codes leave ErrorCode at the enum's default value and
        /// ExErrorCode at 0.
        /// </summary>
        public DorlaDorException(string message) : base(message)
        {

        }
        public DorlaDorException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public DorlaDorException() : base()
        {
        }

        /// <summary>
        /// Only base exception state is restored here; the two code fields are not read from
        /// serializationInfo, so they come back as defaults.
        /// </summary>
        protected DorlaDorException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(
            serializationInfo, streamingContext)
        {
        }

        public Nlc.NlcErrorCode ErrorCode => errorCode;
        public uint ExErrorCode => exErrorCode;
    }
}
