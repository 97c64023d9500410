using System.Collections.Generic;
using AppNavigationService;
using Dramevio.Common.Tasks;
using Dramevio.GameEntity.Variables;
using Newtonsoft.Json;

namespace Game.Scenario.Tasks
{
    /// <summary>
    /// Shows a localized text in the game's mentor panel, which stays until the learner closes it.
    /// </summary>
    public class SGtMentorShowTask : ITask
    {
        public LocalizedStringVar locStringVar = new LocalizedStringVar();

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
            NavigationService.Instance.GetLoadedScene<GameUIScene>().mentorWidget.Show(locStringVar.Value, null);
        }
    }
}
