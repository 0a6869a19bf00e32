/*
 * Measures the combined rectangle of every UIWidget at or under this object and reports its width,
 * height, left offset and top offset as rounded-up ints. It measures in Awake, on UpdateSize, and
 * again whenever width or height is read while zero. Setting Color tints every child UISprite.
 */
using UnityEngine;

public class UIAnimationWidgetContainer : UIWidgetContainer {
    private float containerWidth = 0.0f;
    private float containerHeight = 0.0f;
    private float containerOffsetX = 0.0f;
    private float containerOffsetY = 0.0f;

    [SerializeField]
    private Color _color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    public UIAnimationWidgetContainer()
    {

    }

    private void Awake()
    {
        CalculateSize();
    }

    public Color Color
    {
        set
        {
            _color = value;

            // The getter returns the stored colour only, not the sprites' current colours.
            UISprite[] sprite = GetComponentsInChildren<UISprite>();
            
            for(int i = 0; i < sprite.Length; i++)
            {
                sprite[i].color = _color;
            }
        }
        get
        {
            return _color;
        }
    }

    private void CalculateSize()
    {
        Transform root = transform;
        UIWidget[] widgetList = root.GetComponentsInChildren<UIWidget>();
        Matrix4x4 worldToLocal = root.worldToLocalMatrix;
        Bounds bnd = new Bounds();

        for(int i = 0; i < widgetList.Length; i++)
        {
            // Each widget's four corners are moved from world space into this transform's space,
            // so the result ignores this object's own position, rotation and scale.
            Vector3[] corner = widgetList[i].worldCorners;

            for(int j = 0; j < 4; j++)
            {
                corner[j] = worldToLocal.MultiplyPoint3x4(corner[j]);

                // The very first corner seeds a zero-size Bounds; starting from the default Bounds
                // would wrongly include the origin.
                if(i == 0 && j == 0)
                {
                    bnd = new Bounds(corner[j], Vector3.zero);
                }
                else
                {
                    bnd.Encapsulate(corner[j]);
                }
            }
        }

        Vector3 min = bnd.min;
        Vector3 max = bnd.max;

        containerWidth = max.x - min.x;
        containerHeight = max.y - min.y;
        // The left (min.x) and top (max.y) edges are what UIAnimationWidget aligns against.
        containerOffsetX = min.x;
        containerOffsetY = max.y;
    }

    public int width
    {
        get
        {
            // Zero counts as not measured, so a container with no widgets measures again on every
            // read.
            if(containerWidth == 0)
            {
                CalculateSize();
            }
            // Rounding up, e.g. 99.2 becomes 100.
            return Mathf.CeilToInt(containerWidth);
        }
    }

    public int height
    {
        get
        {
            if(containerHeight == 0)
            {
                CalculateSize();
            }

            return Mathf.CeilToInt(containerHeight);
        }
    }

    public int offsetX
    {
        get
        {
            // CeilToInt rounds toward positive infinity, so -50.5 gives -50, not -51.
            return Mathf.CeilToInt(containerOffsetX);
        }
    }
    public int offsetY
    {
        get
        {
            return Mathf.CeilToInt(containerOffsetY);
        }
    }

    public void UpdateSize()
    {
        CalculateSize();   
    }

    [ContextMenu("Print Dimentions")]
    private void PrintDimentions()
    {
    }

}
