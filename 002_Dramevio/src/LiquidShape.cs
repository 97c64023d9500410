/*
 * Reshapes a liquid mesh by scaling each non-root bone of a skinned mesh renderer in x and z from
 * an animation curve. The curve is sampled at the bone's height as a fraction of the liquid's full
 * height, and ExecuteInEditMode lets this also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LiquidShape : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve
			_shapeCurve;

    [SerializeField]
    private SkinnedMeshRenderer
			_smr;

    [SerializeField]
    private float
			_maxFill				= 10f;

    private float
			_maxHeight				= 1f;

    private bool AnimCurveValid
    {
		get { return _shapeCurve != null && _shapeCurve.keys.Length > 0; }
    }

    public float MaxFill
    {
		get { return _maxFill; }
    }

    public void UpdateShape()
    {
		if (_smr == null || AnimCurveValid == false)
        {
			return;
        }
        Vector3 curScale = transform.localScale;
        // A flattened liquid is hidden rather than reshaped, which also keeps the zero y scale out
        // of the division below.
        if (curScale.y == 0)
        {
			_smr.enabled = false;
			return;
        }
        else
        {
            _smr.enabled = true;
        }

        // World bounds height, divided by the y scale and multiplied by _maxFill, gives the full
        // height: bounds 2, scale 0.5 and _maxFill 10 give 40.
        _maxHeight = _smr.bounds.size.y;
        _maxHeight /= transform.localScale.y;
        _maxHeight *= _maxFill;

        Vector3 rootPos = transform.position;
        // Index 0 is skipped as the root. A bone 10 above the root with full height 40 samples the
        // curve at 0.25.
        for (int i = 1; i < _smr.bones.Length; ++i)
        {
            var bonePos = _smr.bones[i].position;
            float y = bonePos.y - rootPos.y;
            float t = Mathf.Clamp01( y / _maxHeight);
            _smr.bones[i].transform.localScale = new Vector3(
					_shapeCurve.Evaluate(t),
					_smr.bones[i].transform.localScale.y,
					_shapeCurve.Evaluate(t));
        }
    }
}
