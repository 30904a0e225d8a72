using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ExampleCombinerImproved : MonoBehaviour {
    void Start() {
        var filters = GetComponentsInChildren<MeshFilter>();
        List<CombineInstance> combines = new List<CombineInstance>();
        List<Material> materials = new List<Material>();
        for(int i=0;i<filters.Length;i++){
            if(filters[i] != GetComponent<MeshFilter>()){
                MeshRenderer renderer=filters[i].GetComponent<MeshRenderer>();
                for (int j=0; j<renderer.materials.Length; j++) {
					var instance = new CombineInstance();
					instance.mesh = filters[i].sharedMesh;
					instance.subMeshIndex = j;
					instance.transform = filters[i].transform.localToWorldMatrix;
					filters[i].gameObject.SetActive (false);
					combines.Add (instance);
					materials.Add (renderer.materials [j]);
				}
			}
		}
		transform.GetComponent<MeshFilter>().mesh = new Mesh();
		transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combines.ToArray(), false);
		transform.gameObject.SetActive(true);
		gameObject.GetComponent<MeshRenderer> ().materials = materials.ToArray ();
	}
}
