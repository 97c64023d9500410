/*
 * Stores two string keys of an inspection item and copies them to and from an
 * InspectObjectItemModel.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using UnityEngine;

public class InspectObjectItemBehavior : MonoBehaviour
{
    public string gameObjKey;

    public string itemKey;

    public InspectObjectItemModel GetSerialized()
    {
        InspectObjectItemModel result = new InspectObjectItemModel
        {
            itemKey = itemKey,
            gameObjKey = gameObjKey
        };

        return result;
    }

    public void SetSerialized(InspectObjectItemModel model)
    {
        // Loading also renames the GameObject to the item key.
        name = model.itemKey;
        itemKey = model.itemKey;
        gameObjKey = model.gameObjKey;
    }

}
