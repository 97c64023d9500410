/*
 * Builds a scrollable video gallery grouped by category. Each AddVideo call creates a button under
 * the main grid and records its display name. Initialize, which runs once, must follow all
 * AddVideo calls: it makes one category grid per distinct key, moves the buttons into them and
 * stacks the grids vertically. Videos added later are not placed into any category. Show waits
 * until initialization is done.
 */
using Dramevio.Common.Localization;
using Dramevio.Common.Resources;
using Dramevio.Core;
using Dramevio.Extensions;
using Dramevio.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dramevio.UI.Widgets
{
	public class VideoGalleryWidget : Widget
	{
		[SerializeField]
		private GameObject _widgetRoot;

        [SerializeField]
        private GameObject _innerCategoryGridPref;

        [SerializeField]
        private GameObject _scrollBgrPref;

        [SerializeField]
        private GameObject _scrollBrgGrid;

        [SerializeField]
        private UIScrollView _scrollView;

        [SerializeField]
        private UIGrid _grid;

        [SerializeField]
        private UIScrollView _verticalScrollView;

        [SerializeField]
        private GameObject _videoGalPref;

		[SerializeField]
		private List<VideoButtonView> _videoList = new List<VideoButtonView>();

        private bool _isInitialized = false;

        private List<VGW_InnerCategoryGrid> _categoryGrids = new List<VGW_InnerCategoryGrid>();

        private List<string> _videoListSortedByName = new List<string>();

        public void Initialize()
        {
            if (_isInitialized)
            {
                return;
            }

            // One background per four videos, using integer division. With 10 videos, 2 are added;
            // with fewer than 4, none are added.
            int bgrCount = _videoListSortedByName.Count / 4;
            for (int i = 0; i < bgrCount; i++)
            {
                NGUITools.AddChild(_scrollBrgGrid, _scrollBgrPref);
            }

            _categoryGrids.Clear();
            _scrollView.ResetPosition();

            // Tracks which category keys already have a grid, so each key gets exactly one grid.
            // Grids are created in the order their keys first appear.
            List<string> addedGridNames = new List<string>();
            
            // Walks the display names in the order AddVideo appended them.
            foreach (string videoName in _videoListSortedByName)
            {
                // Lookup is by display name, so two videos with the same localized name both
                // resolve to the first match.
                var video = GetVideoByName(videoName);
                for (int j = 0; j < video.categoriesKeys.Length; j++)
                {
                    GameObject go;
                    if (!addedGridNames.Contains(video.categoriesKeys[j]))
                    {
                        addedGridNames.Add(video.categoriesKeys[j]);
                        go = NGUITools.AddChild(_scrollView.gameObject, _innerCategoryGridPref);
                        go.GetComponent<VGW_InnerCategoryGrid>().CategoryKey = video.categoriesKeys[j];
                        go.name = video.categoriesKeys[j];
                        _categoryGrids.Add(go.GetComponent<VGW_InnerCategoryGrid>());
                    }

                    VGW_InnerCategoryGrid grid = GetInnerCategory(video.categoriesKeys[j]);
                    // UIGrid.AddChild reparents the button. A video with several categories is
                    // moved each time and ends up only under its last category's grid.
                    grid.CategoryGrid.AddChild(video.transform);
                }
            }

            // WORKAROUND: Lowering vertical position of inner grids in scrollView
            float posOffset = 50;
            foreach (VGW_InnerCategoryGrid innerGrid in _categoryGrids)
            {
                innerGrid.transform.localPosition = new Vector3(0, posOffset);
                posOffset += -((innerGrid.CategoryGrid.transform.childCount - 1) / 4 + 1) * innerGrid.CategoryGrid.cellHeight - 150f;
            }

            // WORKAROUND: Reseting ScrollView to reposition
            _scrollView.ResetPosition();

            // These flags make both grids lay out their children on their next update, after the
            // moves above.
            _grid.repositionNow = true;
            _scrollBrgGrid.GetComponent<UIGrid>().repositionNow = true;
            _isInitialized = true;
        }

        private VGW_InnerCategoryGrid GetInnerCategory(string categoryKey)
        {
            return _categoryGrids.FirstOrDefault(t => string.Equals(t.CategoryKey, categoryKey));
        }

		public override void Show()
		{
            // Before initialization, this registers a retry that calls Show again once
            // _isInitialized becomes true, and then returns.
            if (!_isInitialized)
            {
                AsyncCondition.Create(
                    () => { return _isInitialized; },
                    this.Show,
                    0);
                return;
            }
            if (!_widgetRoot)
			{
				Debug.LogError("Root object for VideoGalleryWidget doesn't exist");
				return;
			}

            NGUITools.SetActive(_widgetRoot, true);
            StartCoroutine(SortByName());
        }

        /// <summary>
        /// Turns on the background grid, then waits for the end of the frame so the layout has
        /// settled before the scroll view resets its position.
        /// </summary>
        private IEnumerator SortByName()
        {
            NGUITools.SetActive(_scrollBrgGrid, true);
            yield return new WaitForEndOfFrame();
            _scrollView.ResetPosition();
            yield break;
        }

		public override void Hide()
		{
			if (!_widgetRoot)
			{
				Debug.LogError("Root object for VideoGalleryWidget doesn't exist");
				return;
			}

			NGUITools.SetActive(_widgetRoot, false);
		}

		private VideoButtonView[] GetVideosByCategory(string category)
		{
			// Matches only each video's first category key. A video with an empty categories array
			// throws here.
			return _videoList.Where(video => video.categoriesKeys[0] == category).ToArray();
		}

		private VideoButtonView GetVideoByName(string videoName)
		{
			return _videoList.FirstOrDefault(item => item.VideoName == videoName);
		}

		public VideoButtonView GetVideoByKey(string key)
		{
			return _videoList.FirstOrDefault(item => item.videoKey == key);
		}

		/// <summary>
		/// videoName is a localization key. The caption is bound to it, and VideoName holds its
		/// current localized text.
		/// </summary>
		public VideoButtonView AddVideo(string key, string videoName, string[] categories,
			string bgSpriteName, Action<string> callback)
		{
            GameObject go = NGUITools.AddChild(_grid.gameObject, _videoGalPref);

            VideoButtonView videoButtonView = go.GetComponent<VideoButtonView>();
            TwinDragScrollView twindDragScrollView = videoButtonView.GetComponent<TwinDragScrollView>();
            // Both drag directions are routed to the same vertical scroll view.
            twindDragScrollView.horizontalScrollView = _verticalScrollView;
            twindDragScrollView.verticalScrollView = _verticalScrollView;

            LocalizationBinding.CreateBinding(videoButtonView.Caption, "text", videoName);

            videoButtonView.videoKey = key;
            videoButtonView.videoLocalizationKey = videoName;
            videoButtonView.VideoName = LocalizationManager.GetString(videoName);
            videoButtonView.gameObject.name = "VideoBtn - " + videoButtonView.VideoName;
            videoButtonView.categoriesKeys = categories;
            videoButtonView.BackgroundName = bgSpriteName;
            videoButtonView.callback = callback;
            go.name = videoButtonView.VideoName;
            _videoList.Add(videoButtonView);
            _grid.Reposition();


            // A missing translation is logged, but the video is still added.
            if (string.IsNullOrEmpty(videoButtonView.VideoName))
            {
                Debug.LogError("Video name not found for key: " + videoButtonView.videoKey);
            }

            // An empty string replaces null so the name list stays one entry per video. Initialize
            // later finds each button by this name.
            _videoListSortedByName.Add(videoButtonView.VideoName ?? string.Empty);

            return videoButtonView;
		}
	}
}
