using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
	/// <summary>
	/// Pairs a sent request with the reply that completes it later. The transport calls OnResponse
	/// or OnError, and callers block in CheckResponse or GetResponse until that happens or the
	/// timeout passes.
	/// </summary>
	public class GoTransaction
	{
		public GoRequest Request { get; private set; }
		private readonly TaskCompletionSource<GoRequestResponse> _promise;
		private const int TRANSACTION_TIMEOUT_MILLISEC = 3000;

		internal GoTransaction(GoRequest request) {
			_promise = new TaskCompletionSource<GoRequestResponse>();
			Request = request;
		}

		internal void OnResponse(GoRequestResponse response) {
			// SetResult throws if the task is already complete, unlike OnError, which ignores a
			// second outcome.
			_promise.SetResult(response);
		}

		internal void OnError(Exception e) {
			_promise.TrySetException(e);
		}

		public void CheckResponse(int timeout = TRANSACTION_TIMEOUT_MILLISEC) {
			bool hasResponse;

			try {
				hasResponse = _promise.Task.Wait(timeout);
			} catch (Exception e) {
				// A faulted task makes Wait throw an AggregateException, so the original error's
				// message is unwrapped into a GoChannelException.
				if (_promise.Task.IsFaulted && _promise.Task.Exception?.InnerException != null) {
					throw new GoChannelException(_promise.Task.Exception.InnerException.Message);
				}
				throw new GoChannelException(e.InnerException?.Message ?? e.Message);
			}

			if(!hasResponse) {
				throw new GoChannelException("GoChannel failed to receive response within the provided timeout.");
			}

			var response = _promise.Task.Result;
			if (!(response.Status == GoStatus.Ok)) {
				throw new GoRequestException(response);
			}
		}

		public GoRequestResponse GetResponse(int timeout = TRANSACTION_TIMEOUT_MILLISEC) {
			CheckResponse(timeout);
	        return _promise.Task.Result;
        }
	}
}
