/*
 * Turns read, update and call requests into GoTransaction objects and sends them over one control
 * channel. Each transaction waits in a first-in, first-out list that is guarded by locking the
 * list itself. A reply from the channel completes the head of the list, and a write error
 * completes the entry with the matching request Id. Disconnect fails every transaction still
 * waiting.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace GoPxLSdk
{
    /// <summary>
    /// Sends read, update and call requests over the control channel. Replies carry no request id,
    /// so each reply completes the oldest open transaction.
    /// </summary>
    public class GoRestClient
    {
        /// <summary>
        /// The client creates and owns its channel; every request and reply passes through this one
        /// instance.
        /// </summary>
        private readonly IGoCtrlChannel _channel = new GoControlChannel();
        /// <summary>
        /// Holds transactions in the order their requests were sent. Replies are matched purely by
        /// position, so this order must match the wire.
        /// </summary>
        private readonly List<GoTransaction> _openTransactions = new List<GoTransaction>();

        public GoRestClient()
        {
            // Both handlers are set in the constructor, before Connect can be called, so no reply
            // or write error arrives without a handler.
            _channel.SetResponseHandler(OnResponse);
            _channel.SetWriteErrorHandler(OnWriteError);
        }

        public bool IsConnected => _channel.IsConnected;

        public void Connect(IPAddress address, ushort port)
        {
            _channel.Connect(address, port);
        }

        /// <summary>
        /// Transactions still open fail with GoChannelException.
        /// </summary>
        public void Disconnect()
        {
            // The channel is closed first. Each pending transaction then gets its own exception,
            // and the list is emptied so that late replies find nothing to complete.
            _channel.Disconnect();
            lock (_openTransactions)
            {
                foreach (var transaction in _openTransactions)
                {
                    transaction.OnError(new GoChannelException("The channel was disconnected."));
                }
                _openTransactions.Clear();
            }
        }

        public GoTransaction Read(string path, JObject payload = null)
        {
            return Send(new GoRequest(GoRequestMethod.Read, path, payload));
        }

        public GoTransaction Update(string path, JObject payload = null)
        {
            return Send(new GoRequest(GoRequestMethod.Update, path, payload));
        }

        public GoTransaction Call(string path, JObject payload = null)
        {
            return Send(new GoRequest(GoRequestMethod.Call, path, payload));
        }

        private GoTransaction Send(GoRequest request)
        {
            // Checked before any transaction is created, so a refused request leaves nothing
            // queued.
            if (!_channel.IsConnected)
            {
                throw new GoChannelException("The channel is not connected.");
            }

            var transaction = new GoTransaction(request);
            lock (_openTransactions)
            {
                // Queued before sending, and sent under the lock, so the queue keeps the order of
                // the requests on the wire.
                _openTransactions.Add(transaction);
                _channel.SendRequest(request);
            }
            return transaction;
        }

        private void OnResponse(GoResponse response)
        {
            // Responses of other types pass through without taking a transaction from the list.
            if (response.Type != GoResponseType.Request)
            {
                return;
            }

            GoTransaction transaction;
            lock (_openTransactions)
            {
                // A reply that arrives with nothing open is dropped.
                if (_openTransactions.Count == 0)
                {
                    return;
                }
                transaction = _openTransactions[0];
                _openTransactions.RemoveAt(0);
            }
            // The transaction is completed after the lock is released, so its handling does not
            // run while the list is locked.
            transaction.OnResponse((GoRequestResponse)response);
        }

        private void OnWriteError(ulong id, Exception e)
        {
            lock (_openTransactions)
            {
                // A write error can concern any queued request, not only the oldest, so it is
                // found by Id. With Ids 5, 6 and 7 queued, an error for 6 removes index 1, and the
                // next reply still completes 5.
                var index = _openTransactions.FindIndex(t => t.Request.Id == id);
                if (index < 0)
                {
                    // The Id is gone when the transaction was already completed or was failed by
                    // Disconnect.
                    return;
                }
                _openTransactions[index].OnError(e);
                _openTransactions.RemoveAt(index);
            }
        }
    }
}
