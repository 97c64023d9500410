// Stand-in for the decal asset's Decal component and DecalUtility. A decal is a material projected onto the
// surfaces under it; building it makes the mesh that shows it, and with nothing drawn here there is no mesh.
using UnityEngine;

public class Decal : MonoBehaviour
{
    public Material material;
}

public static class DecalUtility
{
    public static void BuildDecal(Decal decal)
    {
    }
}
