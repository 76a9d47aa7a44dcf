// Stand-in for the game engine's rendering and audio components (UnityEngine): plain data that the
// scripts set and read; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine {

	public class Renderer : Component {
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer {
		public Mesh sharedMesh;
		public Transform[] bones;
	}

	public class Texture2D : Object { }

	public class Material : Object {
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Texture2D mainTexture;

		public Material() { }
		public Material(Material source) {
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			mainTexture = source.mainTexture;
		}

		public void SetColor(string name, Color value) => colors[name] = value;
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
	}

	public struct BoneWeight {
		public float weight0;
		public int boneIndex0;
	}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public BoneWeight[] boneWeights = new BoneWeight[0];
		public Matrix4x4[] bindposes = new Matrix4x4[0];

		/// <summary>
		/// Every normal is set straight up here, whatever the triangles; Unity computes normals
		/// from the mesh's faces.
		/// </summary>
		public void RecalculateNormals() {
			normals = new Vector3[vertices.Length];
			for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.up;
		}

		/// <summary>
		/// Bounds are not recomputed in this stub; Unity recalculates them from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component {
		Mesh meshData;
		public Mesh mesh { get => meshData ?? (meshData = new Mesh()); set => meshData = value; }
	}

	public class TextMesh : Component {
		public string text = "";
	}

	public class Light : Behaviour { }

	public class Camera : Behaviour {
		public float orthographicSize = 5;

		/// <summary>The camera tagged "MainCamera" in the scene.</summary>
		public static Camera main {
			get {
				foreach (GameObject g in Host.scene)
					if (g.activeInHierarchy && g.CompareTag("MainCamera") && g.GetComponent<Camera>()) return g.GetComponent<Camera>();
				return null;
			}
		}

		/// <summary>Viewport (0..1) to world, as for an orthographic camera; z is the distance ahead.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return transform.position + transform.right * ((v.x - 0.5f) * 2 * w) + transform.up * ((v.y - 0.5f) * 2 * h) + transform.forward * v.z;
		}
	}

	public class AudioClip : Object {
		public float length = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1, pitch = 1, time;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true here until Stop; in Unity it turns false when a non-looping clip
		/// ends.
		/// </summary>
		public void Play() { isPlaying = true; time = 0; }
		public void Stop() => isPlaying = false;
	}

	public class ParticleSystem : Component {
		public float startLifetime, emissionRate;
		public bool isPlaying { get; private set; }
		public bool isStopped => !isPlaying;
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
	}
}
