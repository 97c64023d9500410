/*
 * Unity component that only holds one assignable object reference, rootFolder.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class ScaleCheck: MonoBehaviour
{
    public Object rootFolder;
}
