/*
 * Puts the pointer state of each frame in statics for other scripts. zoomVal is the scroll wheel
 * times zoomSpeed, and a press becomes a drag once the held mouse gets more than dragPixels from
 * where it was pressed.
 */
using UnityEngine;

[System.Serializable]
public class MUI_Input : MonoBehaviour
{
	public static bool drag;
	public static Vector2 vDrag;
	public static bool zoom;
	public static float zoomVal;
	public float dragPixels = 10;
	public float zoomSpeed = 10;
	Vector2 downPos;
	Vector2 lastPos;

	public virtual void Update()
	{
		Vector2 pos = Input.mousePosition;
		zoomVal = Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
		zoom = zoomVal != 0;
		// Reset every frame, so readers only ever see this frame's movement.
		vDrag = Vector2.zero;
		if (Input.GetMouseButtonDown(0))
		{
			downPos = pos;
			drag = false;
		}
		else if (Input.GetMouseButton(0))
		{
			// With dragPixels 10 and a press at (100,100), (108,106) is exactly 10 and not yet a
			// drag, while (109,106) is about 10.8 and is one.
			if ((pos - downPos).magnitude > dragPixels)
			{
				drag = true;
			}
			if (drag)
			{
				vDrag = pos - lastPos;
			}
		}
		else
		{
			drag = false;
		}
		// Kept every frame, so the first drag frame's vDrag is measured from the previous frame
		// and not from downPos.
		lastPos = pos;
	}
}
