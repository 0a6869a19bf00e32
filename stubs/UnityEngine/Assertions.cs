// Stand-in for the Unity engine's UnityEngine.Assertions namespace: the project imports it but calls nothing in it.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
