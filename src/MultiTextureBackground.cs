/*
 * Exposes a write-only Color that tints every UITexture in the serialized array with the same
 * value, so the layered background changes colour as one.
 */
using UnityEngine;

public class MultiTextureBackground : MonoBehaviour
{
    [SerializeField]
    private UITexture[] _backgroundTextures;

    public Color Color {
        set {
            for(int i = 0; i < _backgroundTextures.Length; i++) 
            {
                _backgroundTextures[i].color = value;
            }
        }
    }
}
