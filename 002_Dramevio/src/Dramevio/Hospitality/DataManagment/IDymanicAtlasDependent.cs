/*
 * Lets a component be handed a UIAtlas at runtime and told when it is loaded; IsLoaded can only be
 * set.
 */
using UnityEngine;

namespace Dramevio.Hospitality.DataManagment
{
    public interface IDymanicAtlasDependent
    {
        bool IsLoaded { set; }
        UIAtlas Atlas { get; set; }
    }
}
