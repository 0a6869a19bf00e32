/*
 * Base state machine for touch gestures. Process, called each frame, runs ProcessIdle or
 * ProcessStarted while isActive, and subclasses move between states by calling Start, Update and
 * Stop, which raise the matching events. The return value is true while the gesture is started.
 * InputManager stops processing further gestures for the frame once one of them returns true.
 */
namespace Teldelix.Core.Input
{
	public class InputGuesture : System.IDisposable {
		
		#region EVENTS ============================================
		
		public event InputGuestureCallback Started;
		public event InputGuestureCallback Stopped;
		public event InputGuestureCallback Updated;
		
		#endregion
		
		#region PROPERTIES ========================================
		
		public bool isActive;
		public State state;
		
		#endregion
		
		#region PUBLIC ============================================
		
		public InputGuesture () {
			isActive = false;
			state = State.Idle;
		}
		
		/// <summary>
		/// Drops all subscribers and leaves the state as it is.
		/// </summary>
		public virtual void Dispose() {
			Started = null;
			Updated = null;
			Stopped = null;
		}
		
		public virtual bool Process() {
			
			if(isActive) {
				switch(state) {
					case State.Idle:
						ProcessIdle();
						break;
					case State.Started:
						ProcessStarted();
						break;
				}
			}
			
			return !(state == State.Idle);
		}
		
		#endregion
		
		#region INTERNAL ==========================================
		
		protected virtual void ProcessIdle() {}
		
		protected virtual void ProcessStarted() {}
		
		protected virtual void Start() {
			// The state changes before Started fires, so subscribers already see Started.
			state = State.Started;
			if(Started != null) {
				Started(this);
			}
		}
	
		protected virtual void Update() {
			
			if(Updated != null) {
				Updated(this);
			}
		}
		
		protected virtual void Stop() {
			state = State.Idle;
			if(Stopped != null) {
				Stopped(this);
			}
		}
		
		#endregion
		
		#region INBUILD ===========================================
		
		public enum State {
			Idle,
			Started
		};
		
		public delegate void InputGuestureCallback(InputGuesture pGuesture);
		
		#endregion
	}
}
