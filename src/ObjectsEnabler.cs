/*
 * Activates every GameObject in the serialized objects array on request.
 */
using UnityEngine;

public class ObjectsEnabler : MonoBehaviour {
	public GameObject[] objects;

	public void EnableAll(){
		if(objects.Length > 0){
			for (int i = 0; i < objects.Length; i++) {
				objects[i].SetActive(true);
			}
		}

	}
}
