/*
 * Plain serializable containers: an object model holding two keys and an array of items, each
 * holding two keys.
 */
using System;

[Serializable]
public class InspectObjectItemModel
{
    public string gameObjKey;

    public string itemKey;
}
[Serializable]
public class InspectObjectModel
{
    public string correctObjKey;

    public string inspectObjKey;

    public InspectObjectItemModel[] items;
}
