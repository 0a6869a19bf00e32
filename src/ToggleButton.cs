/*
 * Shows one of two label-and-sprite pairs for a boolean state: true enables the on pair and
 * disables the off pair, and false does the reverse.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
    [SerializeField]
    private UILabel _onLabel;
    [SerializeField]
    private UILabel _offLabel;

    [SerializeField]
    private UISprite _onTexture;
    [SerializeField]
    private UISprite _offTexture;

    private bool _state;

    public bool State
    {
        get
        {
            return _state;
        }

        // Only assigning State updates the visuals; until then State reads false, whatever the
        // scene shows.
        set
        {
            _state = value;

            _onLabel.enabled = value;
            _offLabel.enabled = !value;

            _onTexture.enabled = value;
            _offTexture.enabled = !value;
        }
    }
}
