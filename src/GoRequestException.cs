using System;

namespace GoPxLSdk
{
    /// <summary>
    /// This exceptions is used when the PDK passes a response structure for request failures.
    /// </summary>
    public class GoRequestException : Exception
    {
        public GoRequestResponse Response
        {
            get;
        }

        /// <summary>
        /// Leaves Response null.
        /// </summary>
        public GoRequestException() : this(null) { }

        /// <summary>
        /// Message is always "GoRequestError"; the details are in Response.
        /// </summary>
        public GoRequestException(GoRequestResponse response)
                : base("GoRequestError")
        {
            Response = response;
        }
    }
}
