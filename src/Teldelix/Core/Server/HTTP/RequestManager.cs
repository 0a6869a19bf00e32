#region

using System.Collections.Generic;
using System.Diagnostics;
using Teldelix.Core.Server.Security;
using UnityEngine;

#endregion

namespace Teldelix.Core.Server.HTTP
{
	/// <summary>
	/// The request manager static class, use to manage HTTP GET, POST, and PUT operations
	/// If you are looking for a more complete, dispatcher style, async service calls use
    /// the RESTService class instead. 
	/// RequestManager is an easy to use stack and priority based dispatcher to 
	/// achieve HTTP requests using the WWW Unity class.
	/// </summary>
	public static class RequestManager
	{
		/// <summary>
		/// Processing flag
		/// </summary>
		private static bool processing = false;

		/// <summary>
		/// The Request stack object
		/// </summary>
		private static readonly List<Request> _stack = new List<Request>();

		/// <summary>
		/// Initializes this instance of the manager.
		/// </summary>
		[Conditional("FY_USE_HTTP")]
		public static void Initialize()
		{
		}

		/// <summary>
		/// Add a new Request to the stack, take in consideration that depending on the
		/// priority of the request and when the Request gets added the _RequestManager _ will
		/// start processing the request immediately (e.g. if you add a request to the _Normal _ stack and no other
		/// request exists the call will be made immediately) every time you add a new Request means that a call to
		/// the _Update _ method is needed to continue processing of the requests.
		/// </summary>
		/// <param name="pRequest">The Request.</param>
		[Conditional("FY_USE_HTTP")]
		public static void Add(Request pRequest)
		{
			int count = _stack.Count;
			RequestPriority newPriority = pRequest.Priority;

			// An empty stack takes the request as it is. The scan below puts an Immediate request,
			// the highest priority, after the in-flight one and any earlier Immediate ones.
			if (count == 0)
			{
				_stack.Add(pRequest);
				return;
			}

			// The scan runs from the tail, so a new request goes after the last one of equal or
			// higher priority, keeping arrival order within a priority.
			for (int index = count - 1; index >= 0; index--)
			{
				if (newPriority <= _stack[index].Priority)
				{
					_stack.Insert(index + 1, pRequest);
					return;
				}
			}

			// With nothing of higher or equal priority, the request goes to the front, but never
			// ahead of the in-flight request at index 0.
			int insertIndex = (processing ? 1 : 0); // Always after the first if we are processing
			_stack.Insert(insertIndex, pRequest);
		}

		/// <summary>
		/// Remove the specified Request from the stack.
		/// </summary>
		/// <param name="pRequest">The Request to remove from the _RequestManager _ processing.</param>
		/// <param name="removeImmediate">if set to _true _ the request is removed even while it is being processed and no complete event will be fired.</param>
		[Conditional("FY_USE_HTTP")]
		public static void Remove(Request pRequest, bool removeImmediate)
		{
			int index = _stack.IndexOf(pRequest);

			if (index == 0)
			{
				// The in-flight head is removed only when removeImmediate is true; otherwise it is
				// left to finish and raise its event.
				if (processing && !removeImmediate)
				{
					return;
				}

				RemoveAt(index);
				processing = false;
			}
			else if (index != -1)
			{
				RemoveAt(index);
			}
		}

		/// <summary>
		/// Forces the RequestManager to pass to the next element in the internal stack.
		/// If there are no more elements the _RequestManager _ will no process anymore WWW
		/// requests. Use the _Add _ method to force a new request into the system.
		/// </summary>
		[Conditional("FY_USE_HTTP")]
		public static void Update()
		{
			if (processing)
			{
				// Completion is checked before the error, so a finished request with an error
				// still raises Complete.
				if (_www.isDone)
				{
					_stack[0].Complete(_www);

					RemoveAt(0);
					processing = false;
				}
				else if (!string.IsNullOrEmpty(_www.error))
				{
					RemoveAt(0);
					processing = false;
				}
			}
			else if (_stack.Count > 0)
			{
				_www = _stack[0].GetWWW();
				// The stack is only advanced from Update, so Update must be called every frame to
				// send and finish requests.
				processing = true;
			}
		}

		/// <summary>
		/// Removes the request at a specific index
		/// </summary>
		/// <param name="index">The index.</param>
		private static void RemoveAt(int index)
		{
			// Disposing clears the request's handlers before it leaves the stack, so a removed
			// request never raises Complete.
			_stack[index].Dispose();

			_stack.RemoveAt(index);
			_www = null;
		}

		/// <summary> Internal Unity WWW object </summary>
		private static WWW _www;
	}
}
