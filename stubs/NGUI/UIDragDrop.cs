// Stand-ins for the UI library's drag-and-drop markers: UIDragDropRoot (while enabled, the object that
// dragged items are moved under; UIDragDropRoot.root) and UIDragDropContainer (a drop surface whose
// dropped items go under reparentTarget, or under the container itself when that is not set).
using UnityEngine;

public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	protected virtual void OnEnable()
	{
		root = transform;
	}

	protected virtual void OnDisable()
	{
		if (root == transform) root = null;
	}
}

public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}
