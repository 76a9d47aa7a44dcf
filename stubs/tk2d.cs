// Stand-in for the 2D toolkit's sprite and text components (tk2dSprite, tk2dTextMesh): plain data
// with the members the scripts call. A sprite holds the names of its collection's sprites.

using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public string[] spriteNames;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public void SetSprite(int newSpriteId) {
		spriteId = newSpriteId;
	}

	/// <summary>The index of the named sprite in this sprite's collection, or -1.</summary>
	public int GetSpriteIdByName(string name) {
		return System.Array.IndexOf(spriteNames, name);
	}
}

public class tk2dTextMesh : MonoBehaviour {
	public string text;

	/// <summary>Rebuilds the text's mesh; nothing is drawn here.</summary>
	public void Commit() {
	}
}
