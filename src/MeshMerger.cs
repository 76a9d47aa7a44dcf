using UnityEngine;

/// <summary>
/// Joins meshes into one skinned mesh with one bone per source, so each part still follows its own
/// Transform while drawn with one material.
/// </summary>
public class MeshMerger : MonoBehaviour {
	public MeshFilter[] meshFilters;
	
	public Material material;
	
	void Start () {
		// An empty list in the Inspector means every child MeshFilter, including one on this
		// object.
		if (meshFilters.Length == 0) {
			Component[] filters = GetComponentsInChildren(typeof(MeshFilter));
			meshFilters = new MeshFilter[filters.Length];
			int i = 0;
			foreach (Component filter in filters) {
				meshFilters[i] = (MeshFilter)filter;
				i++;
			}
		}
		
		int vertexCount = 0;
		int normalCount = 0;
		int triangleCount = 0;
		int uvCount = 0;
		
		// Reading mf.mesh gives each filter its own mesh instance. Normal and UV counts are summed
		// apart from vertices, so a mesh short of normals or UVs throws them out of line.
		foreach (MeshFilter mf in meshFilters) {
			vertexCount += mf.mesh.vertices.Length;
			normalCount += mf.mesh.normals.Length;
			triangleCount += mf.mesh.triangles.Length;
			uvCount += mf.mesh.uv.Length;
			
			// With no material set, the first mesh's material is used for everything.
			if (material == null) {
				material = mf.gameObject.renderer.material;
			}
		}
		
		Vector3[] vertices = new Vector3[vertexCount];  // Array containing all vertex positions
		Vector3[] normals = new Vector3[normalCount];   // Array containing all Normals
		Transform[] bones = new Transform[meshFilters.Length]; //Array containing all bones (only one per mesh here, no skinning)
		Matrix4x4[] bindPoses = new Matrix4x4[meshFilters.Length]; // Array containing all Matrices which transform vertex data from local to world space
		BoneWeight[] weights = new BoneWeight[vertexCount]; // Array containing all the Bone Weights (only 100% weighted influence as no Skinning)
		int[] tri = new int[triangleCount];  // Array containing all the triangles
		Vector2[] UV = new Vector2[uvCount]; // Array containing all the UV points
		
		
		int start;
		int normStart;
		int triStart = 0;
		int uvStart = 0;
		int meshCount = 0;
		start = 0;
		normStart = 0;
		
		
		
		foreach (MeshFilter mf in meshFilters) {
			
			//Get the triangles of the given MeshFilter
			foreach (int t in mf.mesh.triangles) {
				
				// Indexes are moved past the vertices already copied, e.g. the second mesh's index
				// 0 becomes the first mesh's vertex count.
				tri[triStart++] = t + start;
			}
			
			
			//Get the Transform of this mesh
			bones[meshCount] = mf.transform;
			
			//Get the Bind Pose of this mesh
			bindPoses[meshCount] = Matrix4x4.identity;
			
			//Get the Vertices of the given MeshFilter
			foreach (Vector3 vert in mf.mesh.vertices) {
				
				// Every vertex is fully tied to its own mesh's bone.
				weights[start].weight0 = 1f;
				weights[start].boneIndex0 = meshCount;
				
				vertices[start++] = vert;
			}
			
			
			//Get the Normals of the given MeshFilter
			foreach (Vector3 norm in mf.mesh.normals) {
				
				normals[normStart++] = norm;
				
			}
			
			//Get the UV Information of the given MeshFilter
			foreach (Vector2 uvs in mf.mesh.uv) {
				UV[uvStart++] = uvs;
				
			}
			
			meshCount++;
			
			MeshRenderer ren = mf.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			// The source renderers are hidden so nothing is drawn twice; the objects stay because
			// they are the bones.
			if(ren)
				ren.enabled = false;
			
		}
		
		
		// Generate a brand new mesh containing the combined mesh information
		// This has to skinned mesh to allow us to input the bones and bind pose data
		// as it would otherwise not be possible
		
		Mesh mesh = new Mesh();
		mesh.name = gameObject.name;
		mesh.vertices = vertices; 
		mesh.normals = normals;
		mesh.boneWeights = weights; 
		mesh.uv = UV;
		// Triangles come after the vertices, as Unity checks indexes against the vertex array when
		// they are set.
		mesh.triangles = tri;
		mesh.bindposes = bindPoses;
		
		
		// An object holds one renderer only, so a MeshRenderer on this object gives way to the
		// skinned one; its mesh is already part of the merged mesh.
		MeshRenderer own = GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		if(own)
			DestroyImmediate(own);
		SkinnedMeshRenderer smr = gameObject.AddComponent(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;
		smr.sharedMesh = mesh;
		smr.bones = bones;    
		renderer.material = material;
		
	}
}
