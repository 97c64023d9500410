using System;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
    /// <summary>
    /// Layout shared by the lobby navigation widget and its category, package and lesson buttons:
    /// where the package and lesson grids go, how many fit in a row, where the chosen category and
    /// package move to, and the tween that moves them. One instance is shared, so a change is seen
    /// by every button.
    /// </summary>
    [Serializable]
    public class NavigationWidgetSettings
    {
        public GameObject packageRoot;
        public Transform packageGridTransform;
        public int PackagesMaxCount;
        public Vector3 PackageActivePosition;
        public Vector3 CategoryActivePosition;

        public UIPlayTween playTween;
        public float tweenDuration;

        public GameObject lessonRoot;
        public Transform lessonGridTransform;
        public int LessonsMaxCount;
        public GameObject lessonBGRGrid;
        public GameObject lessonScrollBgr;
    }
}
