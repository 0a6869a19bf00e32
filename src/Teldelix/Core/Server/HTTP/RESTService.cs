#region

using System;
using System.Collections.Generic;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// The rest service class, central point for async REST API service calls.
	/// </summary>
	public sealed class RESTService : IDisposable
	{
		/// <summary>
		/// The service call delegate.
		/// </summary>
		/// <param name="response">The response.</param>
		public delegate void ServiceCallDelegate(RESTResponse response);

        /// <summary>
        /// The _base URI
        /// </summary>
        private readonly Uri _baseUri;

        /// <summary>
        /// The _dispatchers
        /// </summary>
        private readonly List<RESTDispatcher> _dispatchers = new List<RESTDispatcher>();

        /// <summary>
        /// The _is queued
        /// </summary>
        private readonly bool _isQueued;

        /// <summary>
		/// Disposed
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTService" /> class.
		/// </summary>
		/// <param name="baseUri">The base URI.</param>
		public RESTService(Uri baseUri)
		{
			// Without the flag the service is not queued, so every call is sent as soon as it is
			// added.
			_baseUri = baseUri;
			_isQueued = false;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RESTService" /> class.
		/// </summary>
		/// <param name="baseUri">The base URI.</param>
		/// <param name="isQueued">if set to <c>true</c> [is queued].</param>
		public RESTService(Uri baseUri, bool isQueued)
		{
			_baseUri = baseUri;
			_isQueued = isQueued;
		}

		/// <summary>
		/// Occurs when [call completed].
		/// </summary>
		public event Action<RESTResponse> CallCompleted;

		/// <summary>
		/// Gets the domain.
		/// </summary>
		/// <value>
		/// The domain.
		/// </value>
		public Uri Domain { get { return _baseUri; } }

		/// <summary>
		/// Gets a value indicating whether this instance is queued.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is queued; otherwise, <c>false</c>.
		/// </value>
		public bool IsQueued { get { return _isQueued; } }

		/// <summary>
		/// Disposes of this resource.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			// Dispatchers still in flight are disposed as well, and their callbacks are not
			// removed from the completion event here.
			for (int index = 0; index < _dispatchers.Count; index++)
			{
				_dispatchers[index].Dispose();
			}

			_dispatchers.Clear();
			_disposed = true;
		}

		/// <summary>
		/// Call the specified URI with a certain method and calls back when done.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="callback">The callback.</param>
		public void Call(RESTRequest request, ServiceCallDelegate callback)
		{
			// The callback and request are set before AddDispatcher because a non-queued service
			// sends at once inside that call.
			AddDispatcher(
				new RESTDispatcher()
				{
					Callback = callback,
					Request = request
				});
		}

        /// <summary>
        /// Call the specified request, callback and dispatcher class
        /// </summary>
        /// <typeparam name="TDispatcher">The dispatcher we need</typeparam>
        /// <param name="request">The request.</param>
        /// <param name="callback">The callback.</param>
        public void Call<TDispatcher>(RESTRequest request, ServiceCallDelegate callback) where TDispatcher : RESTDispatcher, new()
        {
            TDispatcher dispatcher = new TDispatcher();
            dispatcher.Callback = callback;
            dispatcher.Request = request;

            AddDispatcher(dispatcher);
        }

        /// <summary>
		/// Adds the dispatcher to the list
		/// </summary>
		/// <param name="dispatcher">The dispatcher.</param>
		private void AddDispatcher(RESTDispatcher dispatcher)
		{
			// Subscribing before sending makes sure a dispatcher that completes synchronously
			// still reaches HandleCompleted.
			dispatcher.Completed += HandleCompleted;
			_dispatchers.Add(dispatcher);

			if (_isQueued)
			{
				// We need to send an immediate request, only if we have just added a new one
				// Because this service has more than one request to process
				// So the rest is processed upon callback
				if (_dispatchers.Count == 1)
				{
					ProcessNextInQueue();
				}
			}
			else
			{
				dispatcher.SendRequest(_baseUri);
			}
		}

		/// <summary>
		/// Handles the completed call for a reply.
		/// </summary>
		/// <param name="dispatcher">The dispatcher.</param>
		private void HandleCompleted(RESTDispatcher dispatcher)
		{
			// Use their callback
			if (dispatcher.Callback != null)
			{
				// The per-call callback runs before the shared CallCompleted event, and both run
				// before the dispatcher is disposed, so Response is still valid for them.
				dispatcher.Callback(dispatcher.Response);
			}

			// And our callback
			if (CallCompleted != null)
			{
				CallCompleted(dispatcher.Response);
			}

			// Cleanup
			dispatcher.Dispose();

			if (_isQueued)
			{
				// In queued mode the completed dispatcher is always the head, so index 0 is
				// removed rather than searching the list.
				_dispatchers.RemoveAt(0);
                ProcessNextInQueue();
			}
			else
			{
				// In non-queued mode completions can arrive in any order, so the dispatcher is
				// removed by reference.
				_dispatchers.Remove(dispatcher);
			}
		}

		/// <summary>
		/// Processes the next in queue.
		/// </summary>
		private void ProcessNextInQueue()
		{
			if (_dispatchers.Count == 0)
			{
				return;
			}

			RESTDispatcher dispatcher = _dispatchers[0];
			// Null entries are skipped by recursion so one bad entry does not stall the queue.
			if (dispatcher == null)
			{
                _dispatchers.RemoveAt(0);
				ProcessNextInQueue();
				return;
			}

			dispatcher.SendRequest(_baseUri);
		}
	}
}
