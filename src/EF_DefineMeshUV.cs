/*
 * Rescales the mesh's UVs once at Start to show one cell of a tiled texture: u becomes u/tile_U
 * plus offset_U cells, and v is negated. For example, tile_U 4 with offset_U 1 maps u from 0..1
 * onto 0.25..0.5.
 */
using UnityEngine;

[AddComponentMenu("Sunrise/Effect/EF_DifineMeshUV")]
public class EF_DefineMeshUV : MonoBehaviour {

	public float tile_U;
	public float tile_V;
	public float offset_U;
	public float offset_V;
	
	private MeshFilter efMeshFilter;
	private Mesh efMesh;
	
	private float unit_U;
	private float unit_V;

	void Start () {
		unit_U = 1.0f/tile_U;
		unit_V = 1.0f/tile_V;
		
		renderer.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
		
		efMeshFilter = GetComponent<MeshFilter>();
		
		efMesh = efMeshFilter.mesh;
		
		Vector2[] uv = efMesh.uv;
		
		for(int i = 0; i < uv.Length; i++) {
			uv[i] = new Vector2((uv[i].x/tile_U)+(offset_U * unit_U), -(uv[i].y/tile_V + (offset_V*unit_V))); 
		}
		
		efMesh.uv = uv;
		
	}
	
	void Update () {
	
	}
}
