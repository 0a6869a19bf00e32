/*
 * Base step of a sequence: Execute sets it running and, unless overridden, completes at once.
 * MarkAsCompleted and MarkAsFailed act only on the first outcome, clearing the running flag before
 * invoking Completed or Failed.
 */
using System;

namespace Teldelix.Core.Flow {
	public abstract class FlowStep : IDisposable {
		public Action Completed;
		public Action Failed;

		private bool _isRunning;

		private bool _hasCompleted;

		private bool _hasFailed;

		protected FlowStep()
		{}
		
		public bool IsRunning { get { return _isRunning; } protected set { _isRunning = value; } }

		public bool HasCompleted { get { return _hasCompleted; } }

		public bool HasFailed { get { return _hasFailed; } }
		
		public virtual void Execute(params object[] data)
		{
			_isRunning = true;
			MarkAsCompleted();
		}
		
		public void Dispose()
		{
			// Listeners are dropped before OnDispose, so a subclass disposes with no callbacks
			// attached.
			Completed = null;
			Failed = null;
			OnDispose();
		}
		
		public void Reset()
		{
			// A running step keeps its outcome flags; only an idle step clears them and then lets
			// the subclass clear its own state.
			if (_isRunning)
			{
				return;
			}
			_hasCompleted = false;
			_hasFailed = false;
			OnReset();
		}
		
		protected virtual void OnReset()
		{
		}
		
		protected virtual void OnDispose()
		{
		}
		
		protected void MarkAsCompleted()
		{
			if (_hasCompleted || _hasFailed)
			{
				return;
			}
			_hasCompleted = true;
			_isRunning = false;
			if (Completed != null)
			{
				Completed();
			}
		}
		
		protected void MarkAsFailed()
		{
			if (_hasCompleted || _hasFailed)
			{
				return;
			}
			_hasFailed = true;
			_isRunning = false;
			if (Failed != null)
			{
				Failed();
			}
		}
	}
}
