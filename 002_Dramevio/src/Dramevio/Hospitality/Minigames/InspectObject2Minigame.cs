/*
 * Runs an inspection minigame where the player picks one of several scene objects in an
 * InspectItemsWidget. The pick is written to result and scored against correctItem.
 * OnMinigameStart shuffles items and hands their objects, IDs and info texts to the widget as
 * parallel lists. SelectBtn_OnClick handles the single answer, either showing right or wrong for
 * half a second or stopping at once when no correct item is set. OnMinigameStop tears the widget
 * down and restores the last selection.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using System.Collections;
using System.Linq;
using UnityEngine;
using System;

namespace Dramevio.Hospitality.Minigames
{
    [Name("Inspect 2")]
    [Category("Minigames/Basic")]
    public class InspectObject2Minigame : Minigame
    {
        public GameObjectSceneVar correctItem;

        public LocalizedStringVar titleBodyVar;

        public LocalizedStringVar titleVar;

        /// <summary>
        /// Receives the chosen item and accepts only GameObjectSceneVar.
        /// </summary>
        public VariableOutput result = new VariableOutput
        {
            constraint = typeof(GameObjectSceneVar)
        };

        [Serializable]
        public class InspectItem
        {
            public GameObjectSceneVar item;
            public LocalizedStringVar info;
        }

        public System.Collections.Generic.List<InspectItem> items = new System.Collections.Generic.List<InspectItem>();


        private InspectItemsWidget _inspectWidget;
        private System.Collections.Generic.List<GameObject> _targets;
        private string _correctKey;
        private Vector3 _startPosition = new Vector3(0, -10, 0);
        private string _selection;


        protected override void OnMinigameStart()
        {
            InspectItemsWidgetController controller = UnityEngine.Object.FindObjectOfType<InspectItemsWidgetController>();
            _inspectWidget = controller.ShowInstance() as InspectItemsWidget;

            _inspectWidget.Title = titleVar.Value;
            _inspectWidget.Body = titleBodyVar.Value;
            // An unset correctItem leaves the key empty, which later makes a pick stop the
            // minigame without indicating an answer.
            _correctKey = correctItem == null ? string.Empty : correctItem.ObjectID;

            _targets = new System.Collections.Generic.List<GameObject>();
            var keys = new System.Collections.Generic.List<string>();
            var infos = new System.Collections.Generic.List<string>();

            // Shuffles in place, so items keeps the new order afterwards. The three lists below
            // follow that order index for index.
            items.Shuffle();
            for (int i = 0; i < items.Count; i++)
            {
                // The widget gets the scene objects themselves, not copies.
                _targets.Add(items[i].item.GOBehaviour.gameObject);
                keys.Add(items[i].item.ObjectID);
                infos.Add(items[i].info.Value);
            }

            _inspectWidget.SetCameraPosition(_startPosition);
            _inspectWidget.Initialize(keys, _targets, infos);
            _inspectWidget.Show();
            _inspectWidget.OnSelectBtnClick += SelectBtn_OnClick;
        }

        protected override void OnMinigameStop()
        {
            _inspectWidget.Clear();
            _inspectWidget.Hide();

            // Make visible previous selection.
            var lastSelection = items.FirstOrDefault(item => item.item.ObjectID == _selection);
            if (lastSelection != null)
            {
                lastSelection.item.GOBehaviour.gameObject.SetActive(true);
            }

            _selection = string.Empty;
        }

        private void SelectBtn_OnClick(string key)
        {
            // Unsubscribing first means only the first click is handled.
            _inspectWidget.OnSelectBtnClick -= SelectBtn_OnClick;
            
            var selection = items.FirstOrDefault(item => item.item.ObjectID == key);
            if (selection != null)
            {
                // A key not found in items leaves result unset.
                result.Set(selection.item);
            }
            else
            {
                Debug.LogError($"Unable to find {key} in ({items[0].item.ObjectID},{items[1].item.ObjectID},{items[2].item.ObjectID})");
            }
            
            // Kept so OnMinigameStop can find this item again.
            _selection = key;

            var isCorrect = _correctKey == key;
            // Scoring is all or nothing.
            Score = (isCorrect ? maxScore : 0);

            if (!string.IsNullOrEmpty(_correctKey))
            {
                CoroutinesManager.Async(IndicateAnswer(isCorrect));
            }
            else
            {
                Stop();
            }
        }

        private IEnumerator IndicateAnswer(bool isCorrect)
        {
            _inspectWidget.IndicateAnswerCorrect(isCorrect);
            yield return new WaitForSeconds(0.5f);
            Stop();
        }

        public override void OnDebugFinishRight()
        {
            Score = maxScore;
            Stop();
        }

        public override void OnDebugFinishWrong()
        {
            Score = 0;
            Stop();
        }

        /// <summary>
        /// Runs the base handling of prms but discards its list and returns an empty one.
        /// </summary>
        protected override System.Collections.Generic.List<string> OnSetSerialized(System.Collections.Generic.Dictionary<string, string> prms)
        {
            base.OnSetSerialized(prms);

            return new System.Collections.Generic.List<string>();
        }
    }
}
