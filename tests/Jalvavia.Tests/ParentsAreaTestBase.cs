namespace Jalvavia.Tests
{
	/// <summary>
	/// The booted game (BootTestBase) entering the parents' screens through the maths gate; they
	/// are driven with ten frames after each tap, drag or typed text.
	/// </summary>
	public abstract class ParentsAreaTestBase : BootTestBase
	{
		protected ParentsAreaTestBase()
		{
			SettleFrames = 10;
		}

		/// <summary>A top bar button, then the maths gate answered right.</summary>
		protected void Enter(string hudButton, string scene)
		{
			Tap("MenuHUD/" + hudButton);
			Until(scene);
			AnswerGate(true);
		}
	}
}
