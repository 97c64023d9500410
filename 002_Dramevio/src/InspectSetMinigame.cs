/*
 * Runs a minigame where each configured set has an item placed in the scene. Tapping that item
 * opens an inspection widget listing shuffled candidate variants, and choosing one replaces the
 * placed item with a copy of that candidate. On start, every candidate variant is spawned at a
 * point below the scene and the surfaces are enabled; while the widget is open, all surfaces are
 * disabled. Once every set has been inspected the complete button appears, and pressing it scores
 * the share of sets holding a right candidate, shows right or wrong markers for two seconds and
 * stops. On stop, originals and variants are destroyed and each placed item is registered as a
 * resource.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Core;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using Dramevio.Common.Resources;
using Newtonsoft.Json;

using AppNavigationService;

[Name("Inspect Set"), Category("Minigames/Basic")]
public class InspectSetMinigame : Minigame
{
    /// <summary>
    /// One inspectable set: a placed scene object, the candidate items offered for it, and the
    /// property keys used to find the tap surface and highlight on whichever object is currently
    /// placed.
    /// </summary>
    [System.Serializable]
    public class InspectSetItemVar
    {
        public LocalizedStringVar titleVar;
        public LocalizedStringVar titleBodyVar;
        public GameObjectSceneVar original;
        public string highlightKey;
        public string surfaceKey;
        /// <summary>
        /// Candidates shown in the widget; they are shuffled on start, and each one's Variant is
        /// the preview copy spawned for it.
        /// </summary>
        public List<InspectItem> ItemsList = new List<InspectItem>();

        private bool _isInspected;
        /// <summary>
        /// Starts as the original scene object and is replaced by a new instance each time a
        /// candidate is picked.
        /// </summary>
        private GameObjectBehaviour _currentItem;

        [JsonIgnore]
        public bool IsInspected
        {
            get { return _isInspected; }
            set { _isInspected = value; }
        }

        [JsonIgnore]
        public GameObjectBehaviour CurrentItem
        {
            get { return _currentItem; }
            set { _currentItem = value; }
        }

        /// <summary>
        /// Matches by name: SelectBtn_OnClick names the placed copy after the chosen variant, so a
        /// pick counts as right when that variant's item has IsRight set. CurrentItem must be set
        /// before this is read.
        /// </summary>
        [JsonIgnore]
        public bool IsRight
        {
            get
            {
                foreach (InspectItem item in ItemsList)
                {
                    if (_currentItem.name == item.Variant.name && item.IsRight)
                        return true;
                }

                return false;
            }
        }

        [System.Serializable]
        public class InspectItem
        {
            public GameObjectDatabaseVar Key;
            public LocalizedStringVar Info;
            public bool IsRight;
            public string InspectState;
            public string PlaceState;

            private GameObjectBehaviour variant;

            [JsonIgnore]
            public GameObjectBehaviour Variant
            {
                get { return variant; }
                set { variant = value; }
            }

            /// <summary>
            /// Spawns the preview copy with the key prefab's rotation and the inspect state. The
            /// index suffix keeps names distinct within a set, since picks are matched by name; for
            /// example, key 'cup' at index 2 becomes 'cup-inspect-2'.
            /// </summary>
            public void InitVariant(Vector3 position, int index)
            {
                variant = Instantiate(Key.GOBehaviour, position, Key.GOBehaviour.transform.rotation);
                variant.SetState(InspectState, false);
                variant.name = Key.resourceKey + "-inspect-" + index;

                Decal decal = variant.GetComponentInChildren<Decal>();
                if (decal)
                    DecalUtility.BuildDecal(decal);
            }
        }
    }

    public List<InspectSetItemVar> set;
    /// <summary>
    /// Marker prefab spawned over each placed item when results are shown.
    /// </summary>
    public GameObjectDatabaseVar TargetPrefab = new GameObjectDatabaseVar { resourceKey = "fb-place-object-target" };

    /// <summary>
    /// Base footprint size that the placed item's diagonal is divided by in GetPlaceScale.
    /// </summary>
    private const float _PLACE_PREFAB_SIZE = 0.17f;

    private InspectItemsWidget _inspectWidget;
    /// <summary>
    /// Records that the complete button has been shown, so that opening another inspection hides it
    /// again.
    /// </summary>
    private bool _isCompleteShown;
    private InspectSetItemVar _currentSet;
    private GameUIScene _gameUIScene;

    private Color _highlightColor = new Color(0.8901961f, 0.38431373f, 0.40784314f, 1);
    /// <summary>
    /// Spawn point for all preview variants, away from the scene; the widget camera is aimed here.
    /// </summary>
    private readonly Vector3 _startPosition = new Vector3(0, -10, 0);

    protected override void OnMinigameStart()
    {
        _gameUIScene = NavigationService.Instance.GetLoadedScene<GameUIScene>();

        for (int i = 0; i < set.Count; i++)
        {
            set[i].CurrentItem = set[i].original.GOBehaviour;
            MakeCurrentItemInspectable(set[i]);

            // Shuffling before spawning makes the index suffixes follow the shuffled order shown
            // in the widget.
            set[i].ItemsList.Shuffle();

            for (int j = 0; j < set[i].ItemsList.Count; j++)
            {
                set[i].ItemsList[j].InitVariant(_startPosition, j);
            }
        }

        SetAllSurfacesActive(true);
    }

    /// <summary>
    /// Toggles every set's tap surface. At the first set whose surface key matches no
    /// SurfaceProperty, it logs an error, stops the minigame and leaves the remaining sets
    /// untouched.
    /// </summary>
    private void SetAllSurfacesActive(bool state)
    {
        for (int i = 0; i < set.Count; i++)
        {
            SurfaceProperty surfaceProp = set[i].CurrentItem.properties.FirstOrDefault(prop => prop.propertyKey == set[i].surfaceKey) as SurfaceProperty;

            if (surfaceProp != null)
            {
                surfaceProp.enabled = state;
            }
            else
            {
                Debug.LogError("Invalid surface key setup!");
                this.Stop();
                return;
            }
        }
    }

    /// <summary>
    /// Called for the original and again for every replacement, since each new instance needs its
    /// own tap handler. The highlight is only turned on before the set has been inspected, so
    /// replacements are not highlighted.
    /// </summary>
    private void MakeCurrentItemInspectable(InspectSetItemVar currentSet)
    {
        SurfaceProperty surfaceProp = currentSet.CurrentItem.properties.FirstOrDefault(prop => prop.propertyKey == currentSet.surfaceKey) as SurfaceProperty;

        if (surfaceProp != null)
        {
            surfaceProp.OnSimpleTap += delegate (object o, DragProperty.DraggableEventArgs e)
            {
                InitiateInspect(currentSet, e);
            };
        }

        if (!currentSet.IsInspected)
        {
            HighlightProperty highlightProp = currentSet.CurrentItem.properties.FirstOrDefault(prop => prop.propertyKey == currentSet.highlightKey) as HighlightProperty;

            if (highlightProp != null)
            {
                highlightProp.enabled = true;
                highlightProp.TurnOn(_highlightColor);
            }
        }
    }

    private void InitiateInspect(InspectSetItemVar currentSet, DragProperty.DraggableEventArgs draggableEventArgs)
    {
        // Disabling every surface first keeps other sets from opening a second widget while this
        // one is open.
        SetAllSurfacesActive(false);

        // The tapped object, which is the set's current item, also loses its surface and
        // highlight.
        GameObjectBehaviour targetBehaviour = draggableEventArgs.property.goBehaviour;

        SurfaceProperty surfaceProp = targetBehaviour.properties.FirstOrDefault(prop => prop.propertyKey == currentSet.surfaceKey) as SurfaceProperty;
        if (surfaceProp != null)
        {
            surfaceProp.enabled = false;
        }

        HighlightProperty highlightProp = targetBehaviour.properties.FirstOrDefault(x => x.propertyKey == currentSet.highlightKey) as HighlightProperty;
        if (highlightProp != null)
        {
            highlightProp.TurnOff();
        }

        if (_isCompleteShown)
        {
            _gameUIScene.completeButtonWidget.Hide();
        }

        _currentSet = currentSet;

        var widgetController = FindObjectOfType<InspectItemsWidgetController>();

        _inspectWidget = widgetController.ShowInstance() as InspectItemsWidget;

        _inspectWidget.Title = currentSet.titleVar.Value;
        _inspectWidget.Body = currentSet.titleBodyVar.Value;

        // Parallel lists in ItemsList order; the variant names double as the ids passed back
        // through OnSelectBtnClick.
        List<string> objKeys = new List<string>();
        List<GameObject> objBehaviours = new List<GameObject>();
        List<string> infos = new List<string>();

        for (int i = 0; i < currentSet.ItemsList.Count; i++)
        {
            objKeys.Add(currentSet.ItemsList[i].Variant.name);
            objBehaviours.Add(currentSet.ItemsList[i].Variant.gameObject);
            infos.Add(currentSet.ItemsList[i].Info.Value);
        }

        _inspectWidget.SetCameraPosition(_startPosition);
        _inspectWidget.Initialize(objKeys, objBehaviours, infos);
        _inspectWidget.Show();
        // Subscribed for each inspection and removed in SelectBtn_OnClick, so each pick is handled
        // once.
        _inspectWidget.OnSelectBtnClick += SelectBtn_OnClick;
    }

    private void SelectBtn_OnClick(string id)
    {
        // The original is only hidden because OnMinigameStop destroys it later; earlier
        // replacements are destroyed right away.
        if (_currentSet.CurrentItem == _currentSet.original.GOBehaviour)
        {
            _currentSet.original.GOBehaviour.gameObject.SetActive(false);
        }
        else
        {
            DestroyImmediate(_currentSet.CurrentItem.gameObject);
        }

        foreach (InspectSetItemVar.InspectItem item in _currentSet.ItemsList)
        {
            if (item.Variant.name == id)
            {
                // The replacement takes the original's position, rotation and scale, uses the
                // place state, and takes the variant's name, which IsRight relies on.
                _currentSet.CurrentItem = Instantiate(item.Key.GOBehaviour, _currentSet.original.GOBehaviour.transform.position, _currentSet.original.GOBehaviour.transform.rotation);
                _currentSet.CurrentItem.transform.localScale = _currentSet.original.GOBehaviour.transform.localScale;
                _currentSet.CurrentItem.SetState(item.PlaceState, false);
                _currentSet.CurrentItem.name = item.Variant.name;
                break;
            }
        }

        _currentSet.IsInspected = true;

        MakeCurrentItemInspectable(_currentSet);

        // Once every set has had a pick, the complete button is shown; re-inspecting after that
        // hides it, and it is shown again here.
        if (set.All(x => x.IsInspected == true))
        {
            _isCompleteShown = true;
            _gameUIScene.completeButtonWidget.Show(CompleteBtnClick);
        }

        _inspectWidget.OnSelectBtnClick -= SelectBtn_OnClick;
        _inspectWidget.Clear();
        _inspectWidget.Hide();

        // Surfaces stay disabled until the widget closes, and then all of them are re-enabled.
        SetAllSurfacesActive(true);
    }

    private void CompleteBtnClick()
    {
        // Share of sets with a right pick, scaled to maxScore. If these are integers, multiplying
        // first keeps 2 / 3 from becoming 0; for example, 2 right of 3 with maxScore 100 gives 200
        // / 3 = 66.
        Score = set.Count(x => x.IsRight == true) * maxScore / set.Count;
        CoroutinesManager.Async(CFinishDelay());
    }

    private IEnumerator CFinishDelay()
    {
        List<GameObject> effects = new List<GameObject>();

        // Surfaces are disabled so nothing can be inspected while the results are displayed.
        SetAllSurfacesActive(false);

        foreach (InspectSetItemVar s in set)
        {
            // Each marker is sized to the placed item and set to the right or wrong state; after
            // two seconds all markers are destroyed and the minigame stops.
            GameObjectBehaviour effect = TargetPrefab.Instantiate();
            effect.transform.position = s.CurrentItem.transform.position;
            effects.Add(effect.gameObject);

            if (!s.IsRight)
            {
                effect.transform.localScale = Vector3.one * GetPlaceScale(s.CurrentItem, effect.transform.localScale.x);
                effect.GetComponent<GameObjectBehaviour>().SetState("wrong");
            }
            else
            {
                effect.transform.localScale = Vector3.one * GetPlaceScale(s.CurrentItem, effect.transform.localScale.x);
                effect.GetComponent<GameObjectBehaviour>().SetState("right");
            }
        }

        //wait for effects
        yield return new WaitForSeconds(2);

        foreach (GameObject effect in effects)
        {
            Destroy(effect);
        }

        Stop();
    }

    /// <summary>
    /// Returns the scale a marker of base size _PLACE_PREFAB_SIZE needs to span the item's
    /// horizontal footprint diagonal, and never less than startingScale. For example, bounds of 0.3
    /// by 0.4 on x and z give a diagonal of 0.5, so 0.5 / 0.17 ≈ 2.94; with no renderers the size
    /// is zero and startingScale is returned.
    /// </summary>
    private float GetPlaceScale(GameObjectBehaviour go, float startingScale)
    {
        Renderer[] rends = go.GetComponentsInChildren<Renderer>();
        Bounds bounds = rends.Length > 0 ? rends[0].bounds : new Bounds();

        // Renderers with a ParticleSystem are skipped here so that effects do not enlarge the
        // footprint.
        foreach (Renderer r in rends)
        {
            if (r.GetComponent<ParticleSystem>() == null)
                bounds.Encapsulate(r.bounds);
        }

        Vector3 size = bounds.size;

        //Get diagonal
        var a = Mathf.Max(size.x, size.z);
        var b = Mathf.Min(size.x, size.z);
        var diag = Mathf.Sqrt(Mathf.Pow(a, 2) + Mathf.Pow(b, 2));

        if ((diag / _PLACE_PREFAB_SIZE) < startingScale)
            return startingScale;

        return diag / _PLACE_PREFAB_SIZE;
    }

    /// <summary>
    /// Preview variants and originals are destroyed. The placed item ends up named with the
    /// original's ObjectID and is registered as a resource under that name.
    /// </summary>
    protected override void OnMinigameStop()
    {
        foreach (InspectSetItemVar s in set)
        {
            Destroy(s.original.GOBehaviour.gameObject);

            foreach (InspectSetItemVar.InspectItem item in s.ItemsList)
            {
                Destroy(item.Variant.gameObject);
            }

            string newResKey = " (" + s.original.ObjectID + ")";
            s.CurrentItem.name = s.CurrentItem.name.Replace("(Clone)", newResKey);
            s.CurrentItem.name = s.original.ObjectID;

            Resource placedRes = Resource.CreateResource(s.CurrentItem.name, s.CurrentItem.gameObject);
            ResourceManager.Instance.RegisterResource(placedRes);
        }
    }

    public override void OnDebugFinishRight()
    {
        Score = maxScore;
        this.Stop();
    }

    public override void OnDebugFinishWrong()
    {
        Score = 0;
        this.Stop();
    }

    /// <summary>
    /// Reports the resource key of every candidate across all sets, duplicates included.
    /// </summary>
    protected override List<string> OnSetSerialized(Dictionary<string, string> prms)
    {
        base.OnSetSerialized(prms);

        return set.SelectMany(s => s.ItemsList).Select(item => item.Key.resourceKey).ToList();
    }
}
