/*
 * Pressable 3D menu button driven by Unity mouse events. A press shrinks it by downScale, and a
 * drag reported by MUI_Input cancels the press. A release restores the scale and, unless the
 * button is disabled or globally locked, sends the message named in fun with param to parent.
 * Label text is kept as a key in baseText and run through Trl.Get on Translate. The static locked
 * flag and lockTime are shared by every button, so Lock blocks all button actions for up to one
 * second.
 */
using UnityEngine;

[System.Serializable]
public class Button : MonoBehaviour
{
	public TextMesh textMesh;
	public TextMesh textMesh2;
	public GameObject glow;
	public GameObject lockGO;
	public GameObject upgraded;
	public GameObject parent;
	public string fun;
	public int param;
	public bool enable = true;
	public Material materialDisable;
	public Color colorDisable = new Color(0, 0, 0, 0.4f);
	public Color colorGreen;
	public GameObject icon;
	Vector3 offset = new Vector3(0.1f, -0.1f, 0);
	Vector2 downMousePos;
	bool isDown;
	Material materialEnable;
	Color colorEnable = Color.black;
	string baseText;
	public static bool locked;
	/// <summary>
	/// Time.time after which a lock is treated as expired.
	/// </summary>
	public static float lockTime;
	int dragTreshold = 25;
	public float downScale = 0.9f;

	public static void Lock()
	{
		locked = true;
		// OnMouseUp clears the lock once this moment has passed, even if Unlock is never called.
		lockTime = Time.time + 1.0f;
	}

	public static void Unlock()
	{
		locked = false;
	}

	public virtual void Awake()
	{
		// Captured before any Disable call so that Enable can restore the original material.
		materialEnable = renderer.material;
		if (textMesh)
		{
			colorEnable = textMesh.color;
			baseText = textMesh.text;
		}
		if (glow)
		{
			glow.SetActive(false);
		}
		if (lockGO)
		{
			lockGO.SetActive(false);
		}
		dragTreshold = Screen.height / 20;
		// Example: a 1080-pixel screen gives 54, which is stored squared as 2916; the floor of 4
		// applies only on very small screens.
		dragTreshold = Mathf.Max(dragTreshold * dragTreshold, 4);
	}
	
	public virtual void SetColorEnable(Color c)
	{
		colorEnable = c;
	}

	public virtual void Start()
	{
		Translate();
	}

	public virtual void Translate()
	{
		if (!string.IsNullOrEmpty(baseText))
		{
			textMesh.text = Trl.Get(baseText);
		}
	}

	public virtual void SetText(string s)
	{
		baseText = s;
		Translate();
	}

	public virtual void SetTextNoTranslate(string s)
	{
		textMesh.text = s;
		// Stores the literal as baseText, so a later Translate call passes it through Trl.Get as a
		// key.
		baseText = s;
	}

	public virtual void SetText2(string s)
	{
		textMesh2.text = Trl.Get(s);
	}

	public virtual void OnMouseDown()
	{
		if (!enable)
		{
			return;
		}
		isDown = true;
		downMousePos = Input.mousePosition;
		// This scale change is undone exactly once, either by the drag branch or by OnMouseUp;
		// clearing isDown prevents doing both.
		transform.localScale = transform.localScale * downScale;
		MUI_Sound.Play(0);
	}

	public virtual void OnMouseDrag()
	{
		if (!isDown)
		{
			return;
		}
		if (MUI_Input.drag)
		{
			transform.localScale = transform.localScale * (1.0f / downScale);
			isDown = false;
		}
	}

	public virtual void OnMouseUp()
	{
		if (!isDown)
		{
			return;
		}
		// The scale is restored before the enable check, because a press only registers if the
		// button was enabled when it began.
		transform.localScale = transform.localScale * (1.0f / downScale);
		isDown = false;
		if (!enable)
		{
			return;
		}
		if (lockTime < Time.time)
		{
			locked = false;
		}
		if (locked)
		{
			return;
		}
		// Without a parent the click has no effect.
		if (parent)
		{
			parent.SendMessage(fun, param);
		}
	}

	public virtual void SetParentFunParam(GameObject p, string f, int pa)
	{
		parent = p;
		fun = f;
		param = pa;
	}

	public virtual void Enable()
	{
		// The early return keeps repeated Enable calls from reapplying the same state.
		if (enable)
		{
			return;
		}
		enable = true;
		if (lockGO)
		{
			lockGO.SetActive(false);
		}
		if (materialEnable)
		{
			renderer.material = materialEnable;
		}
		if (!materialDisable)
		{
			// With no disable material, the grey tint applied by Disable is still on the
			// renderer's material and is reset to white here.
			renderer.material.SetColor("_Color", new Color(1, 1, 1, 1));
		}
		// textMesh must be assigned for Enable and Disable to complete.
		textMesh.color = colorEnable;
	}

	public virtual void Disable()
	{
		if (!enable)
		{
			return;
		}
		enable = false;
		if (lockGO)
		{
			lockGO.SetActive(true);
		}
		if (materialDisable)
		{
			renderer.material = materialDisable;
		}
		else
		{
			renderer.material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 1));
		}
		textMesh.color = colorDisable;
	}

	public virtual void ChangeColor()
	{
		icon.renderer.material = materialDisable;
		textMesh.color = colorGreen;
	}
	
}
