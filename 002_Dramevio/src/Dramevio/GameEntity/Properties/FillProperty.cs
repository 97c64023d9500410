/*
 * Drives a container's liquid and spill visuals from two normalized values. CurrentFill sets the
 * liquid shape's height as a fraction of its MaxFill and rebuilds the shape. CurrentSpill scales
 * the spill transform's x and z between a minimum and maximum. Init sets that range, enables the
 * renderers and can swap in a shared liquid material, so it must run before spill values have any
 * visible range.
 */
using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    [AddComponentMenu("Game Object Behaviour/Properties/Fill")]
    public class FillProperty : ObjectProperty
    {
        [SerializeField]
        private LiquidShape _liquid;
        [SerializeField]
        private Renderer _liquidRenderer;
        [SerializeField]
        private Transform _liquidCollision;
        [SerializeField]
        private Transform _spill;
        [SerializeField]
        private Renderer _spillRenderer;

        /// <summary>
        /// Spill range from Init. Both stay zero when Init gets a non-positive max, so any
        /// CurrentSpill then shrinks the spill to zero width.
        /// </summary>
        private float _spillMaxScale;
        private float _spillMinScale;
        private float _currentFill;
        private float _currentSpill;

        public float CurrentFill
        {
            get { return _currentFill; }
            set
            {
                // Out of range values are stored without updating the liquid scale: below 0 as 0,
                // above 1 as they are, an over-full glass whose excess has spilled.
                if (value > 1.0f || value < 0.0f)
				{
                    _currentFill = Mathf.Max(0f, value);
					return;
				}
				var scale = _liquid.transform.localScale;
                // With MaxFill 2 and value 0.25, the liquid's y scale becomes 0.5.
                scale.y = _liquid.MaxFill * value;
				_liquid.transform.localScale = scale;
				_liquid.UpdateShape();
                _currentFill = value;
			}
        }

        public float CurrentSpill
        {
            get { return _currentSpill; }
            set
            {
                // Out of range values are clamped, so the spill stops at its max or min scale.
                if (value > 1.0f || value < 0.0f)
                {
                    value = Mathf.Clamp01(value);
                }
                // Linear between min and max. With min 0.2, max 1 and value 0.5, x and z become
                // 0.6, while y is kept.
                var scale = (_spillMaxScale - _spillMinScale) * value + _spillMinScale;
                _spill.localScale = new Vector3(scale, _spill.localScale.y, scale);
                _currentSpill = value;
            }
        }

        public Transform LiquidCollision
        {
            get { return _liquidCollision; }
        }

        public void Init(float spillMaxScale, float spillMinScale, Material liquidMaterial = null)
        {
            _liquidRenderer.enabled = true;
			if (liquidMaterial != null) 
			{
				_liquidRenderer.material = liquidMaterial;
			}

            // The spill renderer is enabled only when a positive max scale is given; otherwise the
            // spill stays hidden.
            if (spillMaxScale > 0.0f)
            {
                _spillMaxScale = spillMaxScale;
                _spillMinScale = spillMinScale;
                _spillRenderer.enabled = true;
                if (liquidMaterial != null)
                {
                    _spillRenderer.material = liquidMaterial;
                }
            }
			
			_liquid.UpdateShape();
        }
    }
}
