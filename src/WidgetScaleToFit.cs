/*
 * Shrinks this object uniformly when the target widget's width-to-height ratio is below the
 * reference widget's, and exposes the scale it applied.
 */
using UnityEngine;

public class WidgetScaleToFit : MonoBehaviour
{
    [SerializeField]
    private UIWidget _referenceWidget;
    [SerializeField]
    private UIWidget _targetWidgetToFit;
    private float _calculatedScale=1;


    void Start()
    {
    }
    public float CalculatedScale { get { return _calculatedScale; } }

    [ContextMenu("Execute")]
    public void Adjust()
    {
        _targetWidgetToFit.UpdateAnchors();

        _targetWidgetToFit.UpdateAnchors();
        // A target 800 wide against a reference 1000 wide gives 0.8, since the localScale.x
        // factors cancel; an equal or wider ratio resets the scale to 1.
        float aspectRatio = (float)_referenceWidget.width / _referenceWidget.height;
        float targetAspectRatio = (float)_targetWidgetToFit.width / _targetWidgetToFit.height;

        if (targetAspectRatio < aspectRatio)
        {
            float scale = _targetWidgetToFit.width * this.transform.localScale.x / (_referenceWidget.width * this.transform.localScale.x);
            transform.localScale = new Vector3(scale, scale, scale);
            _calculatedScale = scale;
        }
        else
        {
            transform.localScale = Vector3.one;
            _calculatedScale = 1;
        }
    }
}
