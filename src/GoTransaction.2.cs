namespace GoPxLSdk
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// One request and its pending reply; the completion source is finished once by a response or
    /// an error.
    /// </summary>
    public class GoTransaction
    {
        private const int TRANSACTION_TIMEOUT_MILLISEC = 3000;

        private readonly TaskCompletionSource<GoRequestResponse> _promise;

        public GoRequest Request { get; private set; }

        internal GoTransaction(GoRequest request)
        {
            _promise = new TaskCompletionSource<GoRequestResponse>();
            Request = request;
        }

        /// <summary>
        /// SetResult throws if the transaction already completed, unlike OnError, which ignores a
        /// second completion.
        /// </summary>
        internal void OnResponse(GoRequestResponse response) { _promise.SetResult(response); }
        internal void OnError(Exception e) { _promise.TrySetException(e); }

        public void CheckResponse(int timeout = TRANSACTION_TIMEOUT_MILLISEC)
		{
			bool success;
			// Wait rethrows a faulted task as AggregateException; the inner message is surfaced as
			// GoChannelException.
			try {
				success = _promise.Task.Wait(timeout);
			} catch (Exception e) {
				if (_promise.Task.IsFaulted) {
					if (_promise.Task.Exception?.InnerException != null) {
						throw new GoChannelException(_promise.Task.Exception.InnerException.Message);
					}
				}
				throw new GoChannelException(e.InnerException?.Message ?? e.Message);
			}

			// A timeout leaves the transaction pending; a response that arrives later is never
			// observed here.
			if (!success) {
				throw new GoChannelException("GoChannel failed to receive response within the provided timeout.");
			}
			
			var response = _promise.Task.Result;
            // A delivered reply with a non-Ok status still counts as failure and carries the
            // response in the exception.
            if (response.Status != GoStatus.Ok)
            {
                throw new GoRequestException(response);
            }
        }

		/// <summary>
		/// Result is already completed after CheckResponse succeeds, so this read does not block.
		/// </summary>
		public GoRequestResponse GetResponse(int timeout = TRANSACTION_TIMEOUT_MILLISEC)
		{
            CheckResponse(timeout);
            return _promise.Task.Result;
		}
    }
}
