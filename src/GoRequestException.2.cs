using System;

namespace GoPxLSdk
{
    /// <summary>
    /// Raised when a request fails; carries the reply if one was given.
    /// </summary>
    public class GoRequestException : Exception
    {
        public GoRequestResponse Response { get; }

        public GoRequestException() : this(null) { }
        /// <summary>
        /// Response may be null when built through the parameterless constructor.
        /// </summary>
        public GoRequestException(GoRequestResponse response) : base("GoRequestError")
        {
            Response = response;
        }
    }
}
