using UnityEngine;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties
{
    /// <summary>
    /// A bottle that pours into a glass while it is tilted: each frame the glass fills by
    /// liquidSpeed per second times the tilt (0 upright, 1 fully tilted), the fill widget follows,
    /// and what goes past a full glass is spilled when the glass shows a spill.
    /// </summary>
    [AddComponentMenu("Game Object Behaviour/Properties/Pour")]
    public class PourProperty : ObjectProperty
    {
        [SerializeField]
        private Material _liquidMaterial;

        private FillProperty _glass;
        private FillWidget _widget;
        private float _liquidSpeed;
        private float _maxSpillScale;

        public Material LiquidMaterial
        {
            get { return _liquidMaterial; }
        }

        public float RotatePosition { get; set; }

        public void Init(FillProperty glass, FillWidget widget, float liquidSpeed, float maxSpillScale)
        {
            _glass = glass;
            _widget = widget;
            _liquidSpeed = liquidSpeed;
            _maxSpillScale = maxSpillScale;
        }

        private void Update()
        {
            if (!_glass || RotatePosition <= 0f)
            {
                return;
            }

            _glass.CurrentFill += _liquidSpeed * RotatePosition * Time.deltaTime;
            _widget.SetFill(_glass.CurrentFill);
            if (_maxSpillScale > 0f && _glass.CurrentFill > 1f)
            {
                _glass.CurrentSpill = _glass.CurrentFill - 1f;
            }
        }
    }
}
