/*
 * Holds one lesson's task tree (scenario), variables, inventory, resource lists and scene layout,
 * and runs the tree while tracking score and timing. StartScenario subscribes to the minigames
 * found by a breadth-first walk of the tree, inits and executes the root, and records a start
 * time. It then either awaits a continuous root through CoroutinesManager or finishes at once.
 * FinishScenario and AbortScenario share the _finished flag, so only the first of them records the
 * end time and unsubscribes. Minigame events keep a summed score, dispatch lesson-wide game
 * events, and let a focused minigame put the other running ones to sleep until it releases focus.
 * Initialize spawns the scene structure after end-of-frame waits, and GetSerialized and
 * SetSerialized move the lesson's data to and from a LessonContainer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Scenario.Tasks;
using Newtonsoft.Json;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;
using Dramevio.Common.Utils;
using Dramevio.GameEntity.Variables;
using Dramevio.Hospitality.Common;
using Dramevio.Hospitality.Lessons.Model;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Dramevio.Hospitality.Lessons
{
    [System.Serializable]
    public class LessonBehaviour : MonoBehaviour, IResourceDependent, IStringsDependent
    {
        private const string _INVENTORY_MODEL_RESOURCE_PATH = "HK/Data/Inventory/game-inventory";

        /// <summary>
        /// Set by Start to the first instance that starts and read through Current; later instances
        /// destroy their own game object instead of replacing it.
        /// </summary>
        private static LessonBehaviour _current;
        private long _startTime;
        private long _endTime;
        /// <summary>
        /// The value -1 marks the max score as not yet computed. MaxScore fills it once from the
        /// scenario tree, and nothing here resets it, so a scenario assigned later does not change
        /// it.
        /// </summary>
        private int _maxScore = -1;
        /// <summary>
        /// Reset to zero by StartScenario and rebuilt by UpdateScore from every minigame's Score
        /// after each minigame stops.
        /// </summary>
        private int _currentScore;

        /// <summary>
        /// Both events are raised with null event args. OnScenarioFinished is raised only by
        /// FinishScenario, never by AbortScenario.
        /// </summary>
        public event System.EventHandler OnScenarioStarted;
        public event System.EventHandler OnScenarioFinished;

        public int lessonId;
        public string videoId;

        public GradeCutouts gradeCutouts = new GradeCutouts();
        public MinigameMode minigameMode;

        /// <summary>
        /// Root of the task tree. StartScenario inits and executes it, and FetchScore and
        /// FetchTasksOfType walk it through Children.
        /// </summary>
        public ITask scenario;
        public Variables variables;
        public InventoryModel lessonInventory;
        public ResourcesDependencyModel resources;

        /// <summary>
        /// Spawned in list order by Initialize, and its prefab ids, with duplicates removed, are
        /// added to GetResourceDependencies.
        /// </summary>
        public List<GameObjectSpawnModel> sceneStructure;

        /// <summary>
        /// Gets the lesson start time.
        /// </summary>
        /// <value>Returns the lesson start unix timestamp.</value>
        public long StartTime
        {
            get { return _startTime; }
        }

        /// <summary>
        /// Gets the lesson end time.
        /// </summary>
        /// <value>Returns the lesson end unix timestamp.</value>
        public long EndTime
        {
            get { return _endTime; }
        }

        /// <summary>
        /// Gets or sets the correct.
        /// </summary>
        /// <value>Returns the total number of correct answers.</value>
        public int Correct { get; set; }

        /// <summary>
        /// Gets or sets the incorrect.
        /// </summary>
        /// <value>Returns the total number of incorrect answers.</value>
        public int Incorrect { get; set; }

        /// <summary>
        /// Gets the current score.
        /// </summary>
        /// <value>The sum score of all minigames.</value>
        public int CurrentScore
        {
            get { return _currentScore; }
        }

        /// <summary>
        /// Gets the lesson behavior object.
        /// </summary>
        /// <value>The current lesson behavior.</value>
        public static LessonBehaviour Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Set by whichever of FinishScenario or AbortScenario runs first; the other then returns
        /// at once. Nothing here clears it.
        /// </summary>
        private bool _finished;
        private List<Minigame> _minigames;

        [JsonIgnoreAttribute]
        public List<Minigame> Minigames
        {
            get
            {
                // Walked once on first access and cached, so minigames that enter the tree later
                // are not listed.
                if (_minigames == null)
                {
                    _minigames = FetchTasksOfType<Minigame>();
                }

                return _minigames;
            }
        }

        /// <summary>
        /// The minigame that most recently took focus, or null after any minigame releases focus.
        /// </summary>
        [JsonIgnoreAttribute]
        public Minigame Focus { get; private set; }

        /// <summary>
        /// Gets the max score of the lesson.
        /// </summary>
        /// <value>The max score of all minigames combined.</value>
        public int MaxScore
        {
            get
            {
                if (_maxScore < 0)
                {
                    _maxScore = FetchScore(scenario);
                }

                return _maxScore;
            }
        }


        /// <summary>
        /// Fetches the score.
        /// </summary>
        /// <param name="root">Root.</param>
        private int FetchScore(ITask root)
        {
            // Adds a node's own maxScore, when the node is a Minigame, to the scores of its
            // children. Children are summed, except under a Random or Branch group, where only the
            // largest child counts. Example: a Branch group holding minigames worth 10 and 30
            // gives 30, while any other group gives 40. A null node counts as 0.
            if (root == null)
            {
                return 0;
            }

            var group = root as Dramevio.Common.Tasks.Group;
            var work = root as Minigame;


            // Nodes that are not minigames contribute nothing of their own, only their children's
            // scores.
            int scoreSum = work == null ? 0 : work.maxScore;

            if (root.Children == null)
            {
                return scoreSum;
            }


            List<int> scores = new List<int>();
            foreach (var task in root.Children)
            {
                scores.Add(FetchScore(task));
            }

            if (group != null)
            {
                if (group.type == Dramevio.Common.Tasks.Group.Type.Random ||
                    group.type == Dramevio.Common.Tasks.Group.Type.Branch)
                {
                    // DefaultIfEmpty turns an empty child list into a single 0, so Max returns 0
                    // instead of throwing.
                    return scoreSum + scores.DefaultIfEmpty().Max();
                }
            }

            return scoreSum + scores.Sum();
        }


        /// <summary>
        /// Starts the scenario.
        /// </summary>
        public void StartScenario()
        {
            //test to prevent variables being null
            if (variables == null)
            {
                variables = new Variables();
            }

            //subscribe on all child minigames events
            foreach (var minigame in Minigames)
            {
                // Subscribing before Execute lets minigames that start or stop during the root's
                // Execute call reach these handlers and update the score.
                minigame.OnMinigameStarted += MinigameOnMinigameStarted;
                minigame.OnMinigameFocused += MinigameOnMinigameFocused;
                minigame.OnMinigameStoped += MinigameOnMinigameStoped;
                minigame.OnMinigameReleasedFocus += MinigameOnMinigameReleasedFocus;
            }



            //zero score.
            _currentScore = 0;

            //run tasks
            if (scenario != null)
            {
                // The root is initialised with a null argument and executed before
                // OnScenarioStarted fires and before the start time is taken.
                scenario.Init(null);
                scenario.Execute();
            }

            //Run event of scenario has been started.
            if (OnScenarioStarted != null)
                OnScenarioStarted(this, null);

            //save start time
            _startTime = (long)DateTimeExt.ToUnixTimestamp(System.DateTime.Now);

            // A root that implements IContinuousTask is awaited as a coroutine, and FinishScenario
            // runs when that finishes. Any other root counts as done once Execute returns, so for
            // it the scenario starts and finishes within this one call.
            IContinuousTask continuousTask = scenario as IContinuousTask;
            if (continuousTask != null)
            {
                //await scenario finish
                CoroutinesManager.Async(continuousTask.Await(), FinishScenario);
            }
            else
            {
                FinishScenario();
            }
        }

        /// <summary>
        /// Aborts the scenario.
        /// </summary>
        public void AbortScenario()
        {
            // Aborting records the end time like FinishScenario, but it raises no
            // OnScenarioFinished, so listeners of that event are not told.
            if (_finished)
            {
                return;
            }

            _finished = true;

            //save end time
            _endTime = (long)DateTimeExt.ToUnixTimestamp(System.DateTime.Now);

            //unsubscribe from child minigames events
            foreach (var minigame in Minigames)
            {
                minigame.OnMinigameStarted -= MinigameOnMinigameStarted;
                minigame.OnMinigameStoped -= MinigameOnMinigameStoped;
            }

            // Stops the root only if it is continuous and still running. If the awaited coroutine
            // later calls FinishScenario, that call returns early because _finished is already
            // set.
            IContinuousTask continuousTask = scenario as IContinuousTask;
            if (continuousTask != null)
                if (continuousTask.IsRunning)
                    continuousTask.Stop(true);
        }

        /// <summary>
        /// Finishs the scenario.
        /// </summary>
        private void FinishScenario()
        {
            // Reached either directly from StartScenario for a non-continuous root or as the
            // coroutine callback for a continuous one.
            if (_finished)
            {
                return;
            }

            _finished = true;

            //save end time
            _endTime = (long)DateTimeExt.ToUnixTimestamp(System.DateTime.Now);

            //unsubscribe from child minigames events
            foreach (var minigame in Minigames)
            {
                minigame.OnMinigameStarted -= MinigameOnMinigameStarted;
                minigame.OnMinigameStoped -= MinigameOnMinigameStoped;
            }

            //Fire event that scenario has been finished
            if (OnScenarioFinished != null)
                OnScenarioFinished(this, null);
        }

        #region minigame events

        /// <summary>
        /// Minigames the on minigame started.
        /// </summary>
        /// <param name="minigame">Minigame.</param>
        void MinigameOnMinigameStarted(Minigame minigame)
        {
            // Forwards the minigame to lesson-wide listeners through the game event dispatcher.
            GameEvent.GameEventHandler.Dispatch(LessonEvents.OnMinigameStarted, minigame);
        }

        void MinigameOnMinigameFocused(Minigame minigame)
        {
            // Only minigames in the Running state are put to Sleeping; the focusing minigame and
            // those in any other state keep their state.
            Focus = minigame;

            foreach (var anotherMinigame in Minigames)
            {
                if (anotherMinigame == null || anotherMinigame == minigame || anotherMinigame.State != MinigameState.Running)
                {
                    continue;
                }

                anotherMinigame.State = MinigameState.Sleeping;
            }
        }

        void MinigameOnMinigameReleasedFocus(Minigame minigame)
        {
            // Wakes every Sleeping minigame except the releasing one, including any that were
            // Sleeping before focus was taken.
            Focus = null;

            foreach (var anotherMinigame in Minigames)
            {
                if (anotherMinigame == null || anotherMinigame == minigame || anotherMinigame.State != MinigameState.Sleeping)
                {
                    continue;
                }

                anotherMinigame.State = MinigameState.Running;
            }
        }

        /// <summary>
        /// Minigames the on minigame stoped.
        /// </summary>
        /// <param name="e">Minigame result.</param>
        void MinigameOnMinigameStoped(MinigameResultEventArgs e)
        {
            // The score is updated before the dispatch, so listeners that read CurrentScore see a
            // total that already includes this minigame.
            UpdateScore();
            GameEvent.GameEventHandler.Dispatch(LessonEvents.OnMinigameFinished, e.Minigame);
        }

        /// <summary>
        /// Updates the score.
        /// </summary>
        void UpdateScore()
        {
            // Recomputes the total from every minigame instead of adding one result, so a minigame
            // whose Score changes is not counted twice. Example: minigames scoring 5, 0 and 12
            // give 17.
            _currentScore = 0;
            foreach (var minigame in Minigames)
            {
                _currentScore += minigame.Score;
            }
        }

        #endregion

        /// <summary>
        /// Start this instance.
        /// </summary>
        private void Start()
        {
            // A second instance logs an error and destroys its own game object immediately,
            // leaving _current pointing at the first instance.
            if (_current != null)
            {
                Debug.LogError("More than one lesson behavior detected! Destroying!");
                DestroyImmediate(gameObject);
            }
            else
            {
                _current = this;
                Debug.Log("Lesson Behaviour Initialized");
            }
        }

        /// <summary>
        /// Breadth-first walk from scenario that returns matches in level order with the root
        /// first. It returns an empty list when scenario is null and skips the children of any task
        /// whose Children is null.
        /// </summary>
        public List<T> FetchTasksOfType<T>() where T : class
        {
            List<T> tasksResults = new List<T>();

            Queue<ITask> tasksQueue = new Queue<ITask>();

            if (scenario != null)
            {
                tasksQueue.Enqueue(scenario);
            }

            while (tasksQueue.Count > 0)
            {
                var task = tasksQueue.Dequeue();

                if (task is T)
                {
                    tasksResults.Add(task as T);
                }

                if (task.Children == null)
                {
                    continue;
                }

                foreach (var child in task.Children)
                {
                    tasksQueue.Enqueue(child);
                }
            }

            return tasksResults;
        }

        public List<string> GetStringsDependencies
        {
            get
            {
                // ToList copies localizedStrings, so callers can change the returned list without
                // touching resources.
                return resources.localizedStrings.ToList();
            }
        }

        public IEnumerator Initialize()
        {
            // An entry whose prefab is not in ResourceManager is logged and skipped without
            // waiting. Every other entry waits for the end of a frame before it is spawned, so a
            // long structure is spread over several frames.
            foreach (var spawnInfo in sceneStructure)
            {
                if (!ResourceManager.Instance.Contains(spawnInfo.prefabId))
                {
                    Debug.LogError(string.Format("Prefab {0} wasn't preloaded to resource manager!", spawnInfo.prefabId));
                    continue;
                }

                yield return new WaitForEndOfFrame();

                Spawn(spawnInfo);
            }
        }

        public List<string> GetResourceDependencies()
        {
			// The local list shadows the field, so the field is reached through this.resources.
			// Prefab ids are de-duplicated among themselves, but not against the localized and
			// runtime resources.
			List<string> resources = new List<string>();
			resources.AddRange(this.resources.localizedResources);
			resources.AddRange(this.resources.runtimeResources);
			resources.AddRange(sceneStructure.Select(info => info.prefabId).Distinct());
			return resources;
        }

        public LessonContainer GetSerialized()
        {
            return new LessonContainer(this);
        }

        public void SetSerialized(LessonContainer model)
        {
            // Scenario, gradeCutouts and sceneStructure are assigned by reference and so are
            // shared with the container afterwards. The cached _maxScore and Minigames list are
            // not reset here.
            lessonId = model.lessonId;
            videoId = model.videoId;
            gradeCutouts = model.gradeCutouts;
            minigameMode = model.minigameMode;
            lessonInventory = model.lessonInventory;
            resources = model.resources;
            sceneStructure = model.sceneStructure;
            scenario = model.scenario;
            variables = model.variables;
        }

        /// <summary>
        /// These three strings are kept by Unity serialization but hidden from the inspector and
        /// left out of JSON.
        /// </summary>
        [SerializeField, HideInInspector, JsonIgnore]
        private string _scenarioModel;
        [SerializeField, HideInInspector, JsonIgnore]
        private string _variableModel;

        [SerializeField, HideInInspector, JsonIgnore]
        private string _scenarioContext;

        private static void Spawn(GameObjectSpawnModel spawnModel)
        {
            // A RootLevelObject entry is placed at its own position and rotation. Every other
            // spawn type is placed at the point given by pointId, and only PointAlignedChild sets
            // addAsChild. Either task is executed at once.
            if (spawnModel.spawnType == GameObjectSpawnModel.SpawnType.RootLevelObject)
            {
                AddGameObjectTask task = new AddGameObjectTask
                {
                    dbGameObjectVar = new GameObjectDatabaseVar { resourceKey = spawnModel.prefabId },
                    objectId = spawnModel.runtimeId,
                    scaleFactor = spawnModel.scaleFactor,
                    position = spawnModel.position,
                    eulerAngles = spawnModel.eulerAngles
                };
                task.Execute();
            }
            else
            {
                AddGameObjectToObjectTask task = new AddGameObjectToObjectTask
                {
                    dbGameObjectVar = new GameObjectDatabaseVar { resourceKey = spawnModel.prefabId },
                    objectId = spawnModel.runtimeId,
                    scaleFactor = spawnModel.scaleFactor,
                    objectPointVar = new GameObjectPointVar()
                };
                task.objectPointVar.SetSerialized(spawnModel.pointId);
                task.addAsChild = spawnModel.spawnType == GameObjectSpawnModel.SpawnType.PointAlignedChild;
                task.Execute();
            }
        }
    }
}
