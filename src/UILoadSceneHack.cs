using UnityEngine;

public class UILoadSceneHack : MonoBehaviour
{

    #region Public members

    #endregion

    #region Private members

    [SerializeField]
    private string _sceneName;

    [SerializeField]
    private bool _enabled = true;

    #endregion

    #region Private methods

    void Awake()
    {

        // Awake runs even on a disabled component, so check enabled explicitly, and the
        // serialized flag that turns the load off.
        if (!this.enabled || !_enabled)
        {
            return;
        }

        // The named scene must be listed in the build settings.
        Application.LoadLevel(_sceneName);
    }

    #endregion

}
