using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshCollider))]
public class CombineMesh_Corrected : MonoBehaviour {
	void Start() {
		CombineMeshes();
	}
	void CombineMeshes() {
		// translation difference taking into account the position of this transform.
		Vector3 position = transform.position;
		// Also returns this object's own MeshFilter, so its mesh is combined too and this object
		// gets deactivated inside the loop.
		MeshFilter[] meshFilter = GetComponentsInChildren<MeshFilter>();
		CombineInstance[] combine = new CombineInstance[meshFilter.Length];
		int i = 0;
		while (i < meshFilter.Length) {
			// find the difference in rotation
			// so you can set the object's rotation back to zero, while maintaining visual orientation after mesh combination
			Quaternion rotDif = Quaternion.Inverse(meshFilter[i].transform.rotation) * transform.rotation * meshFilter[i].transform.rotation;
			// deal with parent position and set our mesh relative to parent position instead of in an absolute world location
			meshFilter[i].transform.position -= position;
			// remove rotation of this object from meshes so it rotates as we rotate this object
			meshFilter[i].transform.rotation = (Quaternion.Euler(meshFilter[i].transform.eulerAngles)) * Quaternion.Inverse(rotDif);
			combine[i].mesh = meshFilter[i].sharedMesh;
			// Captured while the position is offset, so the combined vertices stay relative to
			// this transform.
			combine[i].transform = meshFilter[i].transform.localToWorldMatrix;
			meshFilter[i].gameObject.SetActive(false);
			// set position back to absolute world position
			meshFilter[i].transform.position += position;
			// set rotation back to what it was
			meshFilter[i].transform.rotation *= rotDif;
			i++;
		}
		MeshFilter wholeMeshFilter = transform.GetComponent<MeshFilter>();
		// A fresh mesh, so combining doesn't write into a shared asset.
		wholeMeshFilter.mesh = new Mesh();
		wholeMeshFilter.mesh.CombineMeshes(combine);
		GetComponentInChildren<MeshCollider>().sharedMesh = wholeMeshFilter.mesh;
		// Undoes the deactivation of this object's own filter in the loop.
		transform.gameObject.SetActive(true);
	}
}
