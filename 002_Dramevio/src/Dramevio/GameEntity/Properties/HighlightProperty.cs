/*
 * Pulses a highlight colour on a set of renderers. While enabled, each renderer gets one extra
 * material built from a highlight shader. TurnOn starts a coroutine that swings that material's
 * colour alpha back and forth along a curve, and TurnOff stops it and sets alpha back to zero.
 * OnDisable turns the highlight off, takes the material off the renderers and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Dramevio.GameEntity.Core;

namespace Dramevio.GameEntity.Properties 
{
    [AddComponentMenu("Game Object Behaviour/Properties/Highlight")]
	public class HighlightProperty : ObjectProperty
	{
        private const string _SHADER_NAME = "HK/Highlight";
        private const string _SHADER_PROPERTY_NAME = "_Color";

        [SerializeField]
        protected List<Renderer> _renderers;
        
        /// <summary>
        /// One material shared by all renderers of this component. It stays null when the renderer
        /// list is empty, which OnDisable uses to skip cleanup.
        /// </summary>
        private Material _highlightMaterial;
        /// <summary>
        /// Non-null while pulsing. TurnOn does nothing while it is set, so a second call cannot
        /// change colour or curve until TurnOff.
        /// </summary>
        private Coroutine _highlightCoroutine;
        
        private void OnEnable()
        {
            if (_renderers.Count == 0)
            {
                return;
            }

            // A new material is added to the shared materials on each enable, and it is removed
            // and destroyed again on disable.
            _highlightMaterial = new Material(Shader.Find(_SHADER_NAME));
            // Alpha starts at zero, so renderers look unchanged until TurnOn.
            _highlightMaterial.SetColor(_SHADER_PROPERTY_NAME, new Color(1f, 1f, 1f, 0.0f));
            foreach (var render in _renderers)
            {
                if (render == null)
                {
                    Debug.LogError($"Object with id {goBehaviour.name} doesn't properly setup highlight renderer!");
                    continue;
                }
                
                // The array is copied, extended and assigned back, since the property returns a
                // copy that cannot be changed in place.
                var materials = new List<Material>(render.sharedMaterials);
                materials.Add(_highlightMaterial);
                render.sharedMaterials = materials.ToArray();
            }
        }
        
        private void OnDisable()
        {
            TurnOff();
            if (_highlightMaterial == null)
            {
                return;
            }

            foreach (var render in _renderers)
            {
                if (render == null)
                {
                    continue;
                }

                var materials = new List<Material>(render.sharedMaterials);
                materials.Remove(_highlightMaterial);
                render.sharedMaterials = materials.ToArray();
            }

            Destroy(_highlightMaterial);
            _highlightMaterial = null;
        }

        public virtual void TurnOn(Color color, AnimationCurve animationCurve = null)
        {
            if (_highlightCoroutine != null)
            {
                return;
            }

            if (animationCurve == null)
            {
                // The default curve eases from 0 to 1 over a time span of 1.
                animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1f, 1f);
            }
            
            _highlightCoroutine = StartCoroutine(HighlightCoroutine(color, animationCurve));
        }

        public virtual void TurnOff()
        {
            if (_highlightCoroutine == null)
            {
                return;
            }
            
            StopCoroutine(_highlightCoroutine);
            _highlightMaterial.SetColor(_SHADER_PROPERTY_NAME, new Color(1f, 1f, 1f, 0.0f));
            _highlightCoroutine = null;
        }

        private IEnumerator HighlightCoroutine(Color color, AnimationCurve animationCurve)
        {
            // Peak alpha is capped at 0.5: a colour with alpha 0.8 pulses up to 0.5, while alpha
            // 0.3 pulses up to 0.3.
            var maxAlpha = color.a > 0.5f ? 0.5f : color.a;
            var time = 0.0f;
            var multiplier = 1;
            while (true)
            {
                // Time ping-pongs between 0 and 1. An overshoot such as 1.02 is clamped to 1 and
                // the direction flips, so one full pulse takes about two seconds of scaled time.
                if (time > 1.0f || time < 0.0f)
                {
                    time = Mathf.Clamp(time, 0.0f, 1.0f);
                    multiplier *= -1;
                }
                
                color.a = maxAlpha * animationCurve.Evaluate(time);
                _highlightMaterial.SetColor(_SHADER_PROPERTY_NAME, color);
                time += Time.deltaTime * multiplier;
                yield return null;
            }
        }
	}
}
