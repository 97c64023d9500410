/*
 * Holds an inspection setup made of a correct key, an inspected key and child item behaviours, and
 * converts it to and from an InspectObjectModel.
 */
using Dramevio.Common.Tasks;
using Dramevio.GameEntity;
using Dramevio.GameEntity.Properties;
using Dramevio.GameEntity.Variables;
using UnityEngine;

public class InspectObjectBehavior : MonoBehaviour
{
    public string correctObjKey;

    public string inspectObjKey;

    public InspectObjectItemBehavior[] items;

    public void UpdateBehaviour()
    {
        // Collects item components from this object and its children.
        items = GetComponentsInChildren<InspectObjectItemBehavior>();
    }

    public InspectObjectModel GetSerialized()
    {
        InspectObjectModel result = new InspectObjectModel
        {
            inspectObjKey = inspectObjKey,
            correctObjKey = correctObjKey,
            items = new InspectObjectItemModel[items.Length]
        };

        // Model items keep the same order as the items array.
        for (int i = 0; i < items.Length; ++i)
            result.items[i] = items[i].GetSerialized();

        return result;
    }

    public void SetSerialized(InspectObjectModel model)
    {
        inspectObjKey = model.inspectObjKey;
        correctObjKey = model.correctObjKey;

        items = new InspectObjectItemBehavior[model.items.Length];
        for (int i = 0; i < items.Length; ++i)
        {
            // Each model item gets a new GameObject parented to this transform. The items array is
            // replaced by these new components in model order.
            items[i] = new GameObject().AddComponent<InspectObjectItemBehavior>();
            items[i].transform.parent = transform;
            items[i].SetSerialized(model.items[i]);
        }
    }

}
