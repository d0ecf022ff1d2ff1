using System;

namespace KeyLibrary
{
    /// <summary>
    /// An <see cref="Exception"/> that is thrown when a raw license key is not valid
    /// </summary>
    public class BadKeyException : Exception
    {
        /// <summary>
        /// Enumeration of possible reasons that a license key may be invalid
        /// </summary>
        public enum Reasons
        {
            /// <summary>
            /// The reasons follow the order in which LicenseKey parses a raw key. They let callers
            /// tell structural, checksum and per-field failures apart without reading the message
            /// text.
            /// </summary>
            BadStructure,
            BadChecksum,
            BadName,
            BadNumUsers,
            BadExpiration,
            BadProperties,
            Other
        };

        /// <summary>
        /// Gets the reason this key is invalid
        /// </summary>
        public Reasons Reason { get; }

        /// <summary>
        /// Initializes a new instance with a message and reason for the exception
        /// </summary>
        /// <param name="message">a message describing why the exception occurred</param>
        /// <param name="reason">a reason this instance represents</param>
        public BadKeyException(string message, Reasons reason) : base(message)
        {
            this.Reason = reason;
        }
    }
}
