// Stand-in for the UI library's UIWidgetContainer: the base of components that hold widgets without
// being one (buttons, toggles, grids).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
