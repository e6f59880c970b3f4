using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneResources : MonoBehaviour
{

	private static SceneResources sceneResourcesReference;
	private static SceneResources current
	{
		get{
			if(sceneResourcesReference == null){
				sceneResourcesReference = FindObjectOfType(typeof(SceneResources)) as SceneResources;
			}
			return sceneResourcesReference;
		}
	}







	/// <summary>
	/// Pooled objects are keyed by GameObject name, so prefabs sharing a name share one queue.
	/// </summary>
	private Dictionary<string, Queue<GameObject>> resources = new Dictionary<string, Queue<GameObject>>();




	/*
	 * 	method returns gameobject "item"
	 * 	store in the storage or create a new one
	 * 
	 * 	item - prefab or object from the scene
	 */
	public static GameObject Pop(GameObject item, Vector3 position, Quaternion rotation)
	{
		string name = item.name;
		Dictionary<string, Queue<GameObject>> resources = current.resources;


		if(resources.ContainsKey(name))
		{
			Queue<GameObject> queue = resources[name];

			// Reused objects keep their active state, and only position and rotation are reset.
			if(queue.Count > 0){
				GameObject go = queue.Dequeue();

				Transform gotransform = go.transform;
				gotransform.position = position;
				gotransform.rotation = rotation;

				return go;
			}

		}


		return InstantiateItem(item, position, rotation);



	}

	/*
	 * 	method will store gameobject "item" to internal storage
	 * 	and you will can use it later
	 */
	public static void Push(GameObject item)
	{
		string name = item.name;
		Dictionary<string, Queue<GameObject>> resources = current.resources;


		if(resources.ContainsKey(name))
		{
			Queue<GameObject> queue = resources[name];

			// There is no duplicate check, so pushing the same object twice queues it twice.
			queue.Enqueue(item);

		} else {

			Queue<GameObject> queue = new Queue<GameObject>();
			queue.Enqueue(item);

			resources.Add(name, queue);

		}

	}






	public static GameObject InstantiateItem(GameObject item, Vector3 position, Quaternion rotation)
	{
		GameObject go = (GameObject)Instantiate(item, position, rotation);

		// Unity appends "(Clone)" to copies, and restoring the name lets Push file the copy under
		// the prefab's key.
		go.name = item.name;

		return go;
	}

}
