/*
 * Holds four serializable fractions with defaults 0, 0.4, 0.7 and 0.85, shown in the Unity
 * inspector as sliders from 0 to 1.
 */
using System;
using UnityEngine;

namespace Dramevio.Hospitality.Lessons
{
    [Serializable]
    public class GradeCutouts
    {
        [Range(0, 1f)] public float bad = 0f;
        [Range(0, 1f)] public float normal = 0.4f;
        [Range(0, 1f)] public float good = 0.7f;
        [Range(0, 1f)] public float perfect = 0.85f;
    }
}
