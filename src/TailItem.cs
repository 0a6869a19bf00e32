/*
 * A sticker whose pinch scaling stays strictly between _minScale and _maxScale by summing the
 * scale deltas. ScaleDown stores the current z angle as a signed value and ScaleUp clears it.
 * TweenUpdate then sets the z rotation to that angle times the tween value.
 */
using UnityEngine;

public class TailItem : StickerItem
{
	private float _rotation;
    [SerializeField]
    private float _minScale = 0.5f;
    [SerializeField]
    private float _maxScale = 3f;
    
	private float _currentScale = 1f;
	protected override void OnScale(float scaleScalar)
	{
        _currentScale += scaleScalar;

        // Each delta is added on trial and undone if it leaves the open range. At 2.9 with delta
        // 0.2, the total would be 3.1, which is not below 3, so it returns to 2.9.
        if(_currentScale < _maxScale && _currentScale > _minScale)
        {
            base.OnScale(scaleScalar);
        }
        else
        {
            _currentScale -= scaleScalar;
        }
	}

	public override void ScaleDown()
	{	
		base.ScaleDown();
		_rotation = transform.localRotation.eulerAngles.z;
		// Maps 0–360 to the -180–180 range: 270 becomes -(180 - 90) = -90.
		if(_rotation > 180f)
		{
			_rotation = -(180f - (_rotation - 180f));
		}
	}
	
	public override void ScaleUp()
	{
		base.ScaleUp();
		_rotation = 0f;
	}
	
	protected override void TweenUpdate(float newScalar)
	{
		base.TweenUpdate(newScalar);
        // The summed scale goes back to 1 on every tween step.
        _currentScale = 1f;
		if(enableRotation)
		{
			var rot = transform.localRotation.eulerAngles;
			rot.z = _rotation * newScalar;
			transform.localRotation = Quaternion.Euler(rot);
		}
	}
}
