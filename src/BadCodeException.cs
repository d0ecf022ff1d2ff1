using System;

namespace KeyLibrary
{
    /// <summary>
    /// An <see cref="Exception"/> that is thrown when a raw code is not valid
    /// </summary>
    internal class BadCodeException : Exception
    {
        /// <summary>
        /// Enumeration of possible reasons that an activation code may be invalid
        /// </summary>
        public enum Reasons
        {
            /// <summary>
            /// The reasons follow the order of parsing: outer structure, then checksum, then the
            /// individual decoded fields. Because the class is internal, code outside this assembly
            /// can catch it only as Exception.
            /// </summary>
            BadStructure,
            BadChecksum,
            BadExpiration,
            BadId,
            BadEmail,
            Other
        };

        /// <summary>
        /// Gets the reason this code is invalid
        /// </summary>
        public Reasons Reason { get; }

        /// <summary>
        /// Initializes a new instance with a message and reason for the exception
        /// </summary>
        /// <param name="message">a message describing why the exception occurred</param>
        /// <param name="reason">a reason this instance represents</param>
        public BadCodeException(string message, Reasons reason) : base(message)
        {
            this.Reason = reason;
        }
    }
}
