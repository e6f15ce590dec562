/*
 * Creates a fixed number of inactive prefab copies up front and hands them out in round-robin
 * order. An object counts as free whenever it is inactive. Create leaves the object inactive, so
 * until it is activated a later call can return it again. Create returns null when every copy is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour {

	private List<GameObject> objs;
	private int avIndex;
	private GameObject prefab;
	private int max;

	public void Init(GameObject prefab, int max, Transform parentTf) {
		this.max = max;
		objs = new List<GameObject>();

		for (int i = 0; i < max; i++) {
			GameObject newGO = Instantiate(prefab) as GameObject;
			newGO.transform.parent = parentTf;
			newGO.SetActive(false);
			objs.Add(newGO);
		}
		avIndex = 0;
	}

	public GameObject Create() {
		GameObject obj = null;
		for (int i = 0; i < max; i++) {
			// The scan starts just past the last object handed out and wraps around. With max 4
			// and avIndex 3 it checks 3, 0, 1, 2.
			int index = (i + avIndex) % max;
			if (!objs[index].activeSelf) {
				obj = objs[index];
				avIndex = index + 1;
				break;
			}
		}
		return obj;
	}

	public void CleanUp() {
		objs.Clear();
		avIndex = 0;
	}
}
