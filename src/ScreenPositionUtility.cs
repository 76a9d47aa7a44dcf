/*
 * Scales a 0–1 screen position to pixels; (0.5, 0.5) is the centre.
 */
using UnityEngine;

public class ScreenPositionUtility : MonoBehaviour {
	
	public static Vector2 NormalViewPos(Vector2 pos)
	{
		return new Vector2(pos.x * Screen.width, pos.y * Screen.height);
	}
	
}
