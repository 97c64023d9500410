/*
 * Runs a timed round in which the player walks along a chain of spawned tiles and, for each
 * object, presses the radio button whose number matches it. OnMinigameStart maps object prototypes
 * to answer numbers, creates the first tile, starts the shared "tiledSelection" timer and then
 * advances to the first tile. Each click counts a correct answer or adds penalty time, then a
 * coroutine advances the tile window and the player after short delays. When the timer passes
 * secondsForGame, pending coroutines are stopped, the score comes from the scoring ranges, and
 * Stop runs. OnMinigameStop returns the player to the pose captured in OnMinigameInit and destroys
 * every spawned tile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Lessons;
using UnityEngine;

[Name("TiledSelection"), Category("Minigames/Basic")]
public class TiledSelectionMinigame : Minigame
{

    private const string _ATLAS_NAME = "Dynamic Cards Atlas";

    public GameObjectDatabaseVar tileVar = new GameObjectDatabaseVar();
    /// <summary>
    /// Parallel to objectVars: indexes[i] is the answer number of objectVars[i], so it needs at
    /// least as many entries.
    /// </summary>
    public List<int> indexes;
    public GameObjectPointVar lookPoint;
    public List<GameObjectDatabaseVar> objectVars;
    public int penaltyTime;
    public GameObjectPointVar pointVar;
    /// <summary>
    /// Range table from which CalculateScore takes the final score for the number of correct
    /// answers.
    /// </summary>
    public List<ActionScoringItem> scoring;
    public float secondsForGame;
    public List<string> widgetSprites;
    private int _correctAnswers;
    private float _buttonsDelay = 1f;
    private float _delay = 0.2f;
    private TileInfo _currentTile;
    /// <summary>
    /// Number of tiles kept from the current tile onward, the current one included.
    /// </summary>
    private int _maxNextCount = 3;
    private GameUIScene _gameUIScene;
    private RadioSelectionWidget _radioSelectionWidget;
    private List<TileInfo> _tileList;
    private Timer _timer;
    /// <summary>
    /// Maps each object prototype, not its spawned clones, to the answer number that CreateTile
    /// copies into TileInfo.right.
    /// </summary>
    private Dictionary<GameObjectBehaviour, int> _objects;
    private PlayerController _player;
    private TileProperty _tiledObject;
    private GameObject _startPlayerTar;
    /// <summary>
    /// Pending CDoNext coroutines, kept so the timeout can stop them before scoring.
    /// </summary>
    private List<Coroutine> _coroutines;

    protected override void OnMinigameInit()
    {
        _coroutines = new List<Coroutine>();
        _player = GameController.Instance.CurrentPlayer;
        // Holds the player's starting position and rotation so OnMinigameStop can walk the player
        // back.
        _startPlayerTar = new GameObject();
        _startPlayerTar.transform.position = _player.transform.position;
        _startPlayerTar.transform.rotation = _player.transform.rotation;
    }

    protected override void OnMinigameStart()
    {
        _gameUIScene = AppNavigationService.NavigationService.Instance.GetLoadedScene<GameUIScene>();
        _gameUIScene.gameHUD.SetButtonActive(HudButton.Video, false);

        var selectionWidgetController = FindObjectOfType<RadioSelectionWidgetController>();
        _radioSelectionWidget = selectionWidgetController.ShowInstance() as RadioSelectionWidget;
        _radioSelectionWidget.OnRadioSelectionButtonClick += _radioSelectionWidget_OnRadioSelectionButtonClick;

        _tiledObject = tileVar.GOBehaviour.GetProperties<TileProperty>().FirstOrDefault();

        _objects = new Dictionary<GameObjectBehaviour, int>();
        var i = 0;
        foreach (var goVar in objectVars)
        {
            var go = goVar.GOBehaviour;
            var index = indexes[i++];
            // Dictionary.Add throws if two entries in objectVars share the same behaviour.
            _objects.Add(go, index);
        }

        _tileList = new List<TileInfo>();
        // The first tile is created while the list is empty, so it keeps the tile prototype's own
        // placement.
        var tileInfo = CreateTile();
        _tileList.Add(tileInfo);

        // The timer of an earlier run (this or SortItems3D, which shares the key) is dropped here and not
        // at stop, which comes from that timer's own tick while TimeKeeper walks its timers.
        TimeKeeper.Instance.UnRegister("tiledSelection");
        _timer = TimeKeeper.Instance.Register<Timer>("tiledSelection");
        _timer.updateRate = 0.05f;
        _timer.OnTimeChanged += timer_OnTimeChanged;
        _timer.Start(0, secondsForGame);

        _gameUIScene.counterWidget.Show();
        _gameUIScene.countdownWidget.MaxTime = secondsForGame;
        _gameUIScene.countdownWidget.Show();

        InitRadioSelectionWidget();
        DoNext();
    }
    private void InitRadioSelectionWidget()
    {
        var itemTextures = new List<Texture2DResourceVar>();
        var spriteTexts = new List<string>();
        spriteTexts.AddRange(widgetSprites);
        itemTextures.AddRange(spriteTexts.ToList().Select(item => new Texture2DResourceVar(item)));

        var texArray = itemTextures.Where(texVar => texVar.Texture).Select(texVar => texVar.Texture).ToArray();

        if (texArray.Length > 0)
        {
            UIAtlas atlas = NGUIAtlasUtils.CreateAtlas(_ATLAS_NAME);
            NGUIAtlasUtils.SetupAtlas(_ATLAS_NAME, atlas, texArray, null);
            _radioSelectionWidget.Atlas = atlas;
        }

        // The widget shows the sprite names, and their order in widgetSprites sets each button's
        // number.
        _radioSelectionWidget.Show(widgetSprites.ToArray());
        _radioSelectionWidget.HideIndicators();
    }

    public override void Stop(bool immediate = false)
    {
        base.Stop(immediate);

        // The guard covers a Stop call before OnMinigameStart has created the widget and the
        // timer.
        if (null != _radioSelectionWidget && _timer != null)
        {
            _radioSelectionWidget.OnRadioSelectionButtonClick -= _radioSelectionWidget_OnRadioSelectionButtonClick;
            _timer.Pause();
        }
    }
    protected override void OnMinigameStop()
    {
        _timer.OnTimeChanged -= timer_OnTimeChanged;
        _timer.Stop();

        _radioSelectionWidget.OnRadioSelectionButtonClick -= _radioSelectionWidget_OnRadioSelectionButtonClick;
       
        _player.MoveTo(_startPlayerTar.transform);
        while (_tileList.Count > 0)
        {
            RemoveFirstTile();
        }
        _radioSelectionWidget.Hide();
        _gameUIScene.countdownWidget.Hide();
        _gameUIScene.counterWidget.Hide();
        _gameUIScene.gameHUD.SetButtonActive(HudButton.Video, true);
    }

    private void DoNext()
    {
        UpdateTiles();
        UpdatePlayer();
        UpdateUI();
    }

    /// <summary>
    /// The halo is turned off until UpdateUI turns it back on after the delays in CDoNext.
    /// </summary>
    private void _radioSelectionWidget_OnRadioSelectionButtonClick(int number)
    {
        var result = _currentTile.right == number;
        if (result)
        {
            _correctAnswers++;
        }
        else
        {
            DoTimePenalty();
        }

        _radioSelectionWidget.SetHaloEnable(false);
        _radioSelectionWidget.IndicateButtonCorrect(number, result);

        _coroutines.Add(CoroutinesManager.Async(CDoNext()));
    }

    private void DoTimePenalty()
    {
        // Moves the timer's running time forward, so each wrong answer shortens the round. For
        // example, a penalty of 5 at 20 seconds jumps the time to 25.
        _timer.time += penaltyTime;
    }

    private IEnumerator CDoNext()
    {
        yield return new WaitForSeconds(_delay);
        // Past the time limit nothing advances, because the timer handler ends the game.
        if (_timer.time < secondsForGame)
        {
            UpdateTiles();
            UpdatePlayer();
            yield return new WaitForSeconds(_buttonsDelay);
            UpdateUI();
        }
    }

    private void UpdateTiles()
    {
        // IndexOf returns -1 for a tile no longer in the list, and the loop below clamps that to
        // 0.
        var index = _currentTile == null ? 0 : _tileList.IndexOf(_currentTile);
        // Trace from one tile: [A] grows to [A,B,C] with A current. Then B becomes current with
        // nothing removed. Then D is added, C becomes current and A is dropped, leaving [B,C,D].
        // In steady state this keeps one tile behind the current one and one ahead, so index + 1
        // is always valid.
        while (_tileList.Count - index < _maxNextCount)
        {
            var tileInfo = CreateTile();
            _tileList.Add(tileInfo);
        }
        _currentTile = _currentTile != null ? _tileList[index + 1] : _tileList.First();
        for (int i = Mathf.Clamp(index, 0, int.MaxValue), j = 0; i > j; i--)
        {
            RemoveFirstTile();
        }
    }

    private void RemoveFirstTile()
    {
        // Callers must ensure the list is not empty, because First throws otherwise.
        var tile = _tileList.First();
        if (tile != null)
        {
            Destroy(tile.goBehaviour.gameObject);
            Destroy(tile.tile.goBehaviour.gameObject);
            _tileList.Remove(tile);
        }
    }

    private void UpdatePlayer()
    {
        // Only the first round leaves the current tile at position 0, so only it uses MoveTo's
        // default second argument; later rounds pass false.
        if (_currentTile == _tileList[0])
        {
            _player.MoveTo(_currentTile.playerView);
        }
        else
        {
            _player.MoveTo(_currentTile.playerView, false);
        }
    }

    private void UpdateUI()
    {
        _gameUIScene.counterWidget.Text = _correctAnswers.ToString();
        _radioSelectionWidget.HideIndicators();
        _radioSelectionWidget.SetHaloEnable(true);
    }

    private void timer_OnTimeChanged(object sender, TimerEventArgs e)
    {
        // Stopping pending coroutines keeps a queued CDoNext from moving tiles or the player after
        // the score is set.
        if (e.elapsed > secondsForGame)
        {
            foreach (var coroutine in _coroutines)
            {
                if (coroutine == null)
                {
                    continue;
                }
                CoroutinesManager.Instance.StopCoroutine(coroutine);
            }

            _coroutines.Clear();
            CalculateScore();
            Stop();
        }
        else
        {
            _gameUIScene.countdownWidget.CurrentTime = e.left;
        }

    }

    private void CalculateScore()
    {
        // Ranges are inclusive at both ends, and the first match in list order wins. For example,
        // with {0–4: 10, 5–9: 50}, 6 correct answers score 50, and a count outside every range
        // scores 0.
        var scoringItem = scoring.Find(item => item.from <= _correctAnswers && !(item.to < _correctAnswers));
        Score = scoringItem == null ? 0 : scoringItem.score;
    }

    private TileInfo CreateTile()
    {
        // The new tile is chained to the last tile's tileEnd, so each tile continues the path from
        // the previous one.
        var tile = _tileList.Count <= 0 ? null : _tileList.Last().tile;
        var info = new TileInfo();
        // Random.Range with int bounds excludes the upper bound, so every index of objectVars can
        // be picked.
        var randomIndex = UnityEngine.Random.Range(0, objectVars.Count);
        var go = objectVars[randomIndex].GOBehaviour;
        var goObj = Instantiate(go.gameObject);
        var goBehaviour = goObj.GetComponent<GameObjectBehaviour>();
        info.goBehaviour = goBehaviour;
        info.right = _objects[go];

        var tileObj = Instantiate(_tiledObject.goBehaviour.gameObject);
        var tileBehaviour = tileObj.GetComponent<GameObjectBehaviour>();
        var tileProp = tileBehaviour.GetProperties<TileProperty>().FirstOrDefault();
        info.tile = tileProp;

        info.playerView = tileBehaviour.GetProperty<PlaceProperty>().GetNavZone(lookPoint.zoneKey).GetNavPoint(lookPoint.pointKey).pointTransform;

        // Unity's bool conversion of the previous tile treats null or destroyed as false, which
        // leaves the first tile at the prototype's position.
        if (tile)
        {
            tileObj.transform.position = tile.tileEnd.position;
            tileObj.transform.rotation = tile.tileEnd.rotation;
        }

        var goTransform = tileBehaviour.GetProperty<PlaceProperty>().GetNavZone(pointVar.zoneKey).GetNavPoint(pointVar.pointKey).pointTransform;
        goBehaviour.transform.position = goTransform.position;
        goBehaviour.transform.rotation = goTransform.rotation;

        return info;
    }

    public override void OnDebugFinishRight()
    {
        this.Score = maxScore;
        Stop();
    }

    public override void OnDebugFinishWrong()
    {
        this.Score = 0;
        Stop();
    }

    [Serializable]
    public class ActionScoringItem
    {
        public int from;

        public int score;

        public int to;

        public ActionScoringItem()
        {
            // With from and to at -1, a default item matches no non-negative count, because to is
            // then below it.
            from = -1;
            to = -1;
            score = 0;
        }
    }

    private class TileInfo
    {
        public GameObjectBehaviour goBehaviour;
        public Transform playerView;
        public int right;
        public TileProperty tile;
    }
}
