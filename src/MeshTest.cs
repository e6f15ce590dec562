using UnityEngine;

public class MeshTest : MonoBehaviour {

	void Start () {
		// Reading MeshFilter.mesh gives this object its own mesh instance rather than the shared
		// one.
		Mesh m = gameObject.transform.GetComponent<MeshFilter>().mesh;
		// uv gives a copy, so the changed array is set back.
		Vector2[] uv = m.uv;
		uv[0].x = 0.5f;
		uv[0].y = 0.5f;
		uv[1].x = 0.7f;
		uv[1].y = 0.7f;
		m.uv = uv;
	}


	void Update () {
	
	}
}
