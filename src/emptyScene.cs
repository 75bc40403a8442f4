/*
 * Forces a garbage collection, waits for unused assets to unload, then loads the "stage" scene.
 */
using UnityEngine;
using System.Collections;

public class emptyScene : MonoBehaviour
{
    void Awake()
    {
    }
	// Use this for initialization
	IEnumerator Start ()
	{
        System.GC.Collect();
        AsyncOperation op = Resources.UnloadUnusedAssets();
        yield return op;

		Application.LoadLevel("stage");

    }
}
