/*
 * Stores the sibling Renderer's lightmap index and scale-offset in fields and writes them back to
 * it on Start, in edit mode as well as play mode.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class MeshLightmapSetting : MonoBehaviour
{
	public int lightmapIndex;

	public Vector4 lightmapScaleOffset;

	public void SaveSettings()
	{
		Renderer render = GetComponent<Renderer>();
		lightmapIndex = render.lightmapIndex;
		lightmapScaleOffset = render.lightmapScaleOffset;
	}

	public void LoadSettings()
	{
		Renderer render =  GetComponent<Renderer>();
		render.lightmapIndex = lightmapIndex;
		render.lightmapScaleOffset = lightmapScaleOffset;
	}


	// Use this for initialization
	void Start ()
	{
		LoadSettings();
		if(Application.isPlaying)
		{
			// In play mode the component removes itself once the values are restored, and the
			// Renderer keeps them.
			UnityEngine.Object.Destroy(this);
		}
	}
}
