// Stand-in for the UI library's UIAtlas: a named sheet of sprite images that UISprite widgets refer to
// (by the atlas and a sprite name); views may swap an atlas for a replacement of the same name.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
