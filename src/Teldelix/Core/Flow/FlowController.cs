using System;
using System.Collections.Generic;

namespace Teldelix.Core.Flow
{
	/// <summary>
	/// Flow controlller; a FlowStep that contains various FlowSteps in an ordered list.
	/// NOTE: this class is not thread-safe - do not mutate the FlowController's step list
	/// or the FlowController state (e.g. call Execute twice) while a FlowController is executing;
	/// use the Reset method to reinitialize a FlowController to accept a Execute call again.
	/// </summary>
	public sealed class FlowController : FlowStep
	{
		private int _currentStepIndex;

		private object[] _data;

		/// <summary>
		/// Duplicates are rejected in AddStep, since each step's handlers are attached once per
		/// run.
		/// </summary>
		private readonly List<FlowStep> _steps = new List<FlowStep>(8);

		/// <summary>
		/// Invoked when a Flow step sequence has been updated.
		/// </summary>
		public event Action<float> ProgressUpdated;
		
		/// <summary>
		/// Read-only. Gets the index of the FlowStep being currently executed.
		/// </summary>
		/// <value>The index of the current FlowStep being executed.</value>
		public int CurrentStep { get { return _currentStepIndex; } }

		/// <summary>
		/// Read-only. Gets the number of FlowSteps defined in this FlowController at present.
		/// </summary>
		public int StepCount { get { return _steps.Count; } }

		/// <summary>
		/// Adds an additional FlowStep to the queue.
		/// </summary>
		/// <remarks>
		/// Steps are only added while the FlowController is idle and has neither completed nor failed.
		/// </remarks>
		/// <param name="step">Step.</param>
		public void AddStep(FlowStep step)
		{
			if (step == null)
			{
				return;
			}
			// Steps cannot be added while running, or after completion or failure until Reset.
			if (IsRunning)
			{
				return;
			}
			if (HasCompleted || HasFailed)
			{
				return;
			}
			if (_steps.Contains(step))
			{
				return;
			}
			_steps.Add(step);
		}
		
		public override void Execute(params object[] data)
		{
			if (IsRunning)
			{
				return;
			}
			// An empty controller completes at once without raising ProgressUpdated.
			if (_steps.Count == 0)
			{
				MarkAsCompleted();
				return;
			}

			IsRunning = true;
			_currentStepIndex = 0;

			// The arguments are copied so later changes to the caller's array do not reach steps;
			// without data, _data keeps any earlier value until Reset.
			if (data != null && data.Length > 0)
			{
				_data = new object[data.Length];
				data.CopyTo(_data, 0);
			}

			if (ProgressUpdated != null)
			{
				ProgressUpdated(0.0f);
			}
			
			ProcessNextStep();
		}
		
		// Resets each step & the FlowController's execution state
		protected override void OnReset()
		{
			// Base Reset runs first and returns early while running, so steps are only reset when
			// the controller is idle.
			base.OnReset();
			foreach (FlowStep step in _steps)
			{
				step.Reset();
			}
			_currentStepIndex = 0;
			_data = null;
		}
		
		// Disposes all steps of the FlowController
		protected override void OnDispose()
		{
			base.OnDispose();
			foreach (FlowStep step in _steps)
			{
				step.Dispose();
			}
		}
		
		private void ProcessNextStep()
		{
			// Handlers are attached just before Execute so a step that completes synchronously
			// still reports back; this recurses once per synchronous step.
			_steps[_currentStepIndex].Completed += OnStepComplete;
			_steps[_currentStepIndex].Failed += OnStepFailed;
			_steps[_currentStepIndex].Execute (_data);
		}
		
		private void OnStepComplete()
		{
			// Handlers are detached before the index moves, since they are found through the
			// current index.
			_steps[_currentStepIndex].Completed -= OnStepComplete;
			_steps[_currentStepIndex].Failed -= OnStepFailed;
			_currentStepIndex++;

			// Three steps report 1/3, 2/3 and then 1 before completion.
			float progress = ((float)_currentStepIndex) / ((float)_steps.Count);
			if (ProgressUpdated != null)
			{
				ProgressUpdated(progress);
			}

			if (_currentStepIndex > _steps.Count - 1)
			{
				MarkAsCompleted();
			}
			else
			{
				ProcessNextStep();
			}
		}
		
		private void OnStepFailed()
		{
			// The failed step's handlers are detached, as on completion, so a run after Reset
			// attaches them once; the index does not advance.
			_steps[_currentStepIndex].Completed -= OnStepComplete;
			_steps[_currentStepIndex].Failed -= OnStepFailed;
			MarkAsFailed();
		}
	}
}
