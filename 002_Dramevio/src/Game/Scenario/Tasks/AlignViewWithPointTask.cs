using System.Collections.Generic;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Newtonsoft.Json;

namespace Game.Scenario.Tasks
{
    /// <summary>
    /// Moves the player's view to a point of a scene object. The move takes a second; when it ends
    /// the action set in OnCompleteAction at that moment runs.
    /// </summary>
    public class AlignViewWithPointTask : ITask
    {
        public GameObjectPointVar targetPoint = new GameObjectPointVar();

        [JsonIgnore]
        public Action OnCompleteAction;

        [JsonIgnore]
        public IEnumerable<ITask> Children
        {
            get { return null; }
        }

        public void Init(ITask parent)
        {
        }

        public void Execute()
        {
            GameController.Instance.CurrentPlayer.MoveTo(targetPoint.PointBehaviour.pointTransform, () =>
            {
                if (OnCompleteAction != null)
                {
                    OnCompleteAction();
                }
            });
        }
    }
}
