/*
 * Unity component holding a root folder object, a shader name, and renderer and material arrays.
 */
using UnityEngine;

public class FindUsingShader : MonoBehaviour {

	public Object rootFolder;
	public string shaderToFind;

	Renderer[] _renderers;
	Material[] _materials;
}
