/*
 * Manages a selection marker with an upgrade tier from 0 to 3, shown as a tint colour. Protect is
 * a one-way switch to the hex material and a 90-degree turn. Awake sets scale to 2 and loads the
 * two materials once into static fields shared by every Spot. SetUpgrade tints the current
 * material, so Protect reapplies the tier after swapping materials.
 */
using System;
using UnityEngine;

[Serializable]
public class Spot : MonoBehaviour
{
	[NonSerialized]
	public static bool alive;
	[NonSerialized]
	public static Material materialHex;
	[NonSerialized]
	public static Material materialCircle;
	public int upgrade;
	public int protect;
	private float scale = 2f;
	public int moved;
	
	public virtual void Awake()
	{
		// An object scaled above 2 in the scene starts at tier 1, so this check must come before
		// the scale reset.
		if (this.transform.localScale.x > 2f || upgrade == 1) SetUpgrade(1);
		this.transform.localScale = new Vector3(scale,scale,scale);
		if (materialHex == null) materialHex = Resources.Load("Materials/select_hex") as Material;
		if (materialCircle == null) materialCircle = Resources.Load("Materials/select") as Material;
	}
	
	public virtual void Move(Vector3 pos)
	{
		this.transform.position = pos;
		moved = 1;
	}
	
	public virtual bool CanProtect()
	{
		return protect <= 0;
	}
	
	public virtual bool CanUpgrade()
	{
		// Tiers 0 to 2 can still rise, so Upgrade stops at 3.
		return upgrade <= 2;
	}
	
	public virtual void Upgrade()
	{
		if (CanUpgrade()) SetUpgrade(upgrade+1);
	}
	
	public virtual void Protect()
	{
		protect = 1;
		var e = this.transform.eulerAngles;
		e.y = 90;
		this.transform.eulerAngles = e;
		this.renderer.material = materialHex;
		SetUpgrade(upgrade);
	}
	
	public virtual void SetUpgrade(int i)
	{
		upgrade = i;
		// A tier outside 0 to 3 leaves the material's tint unchanged.
		switch (upgrade) {
		case 0:
			this.renderer.material.SetColor("_TintColor", new Color( 17/255f,  70/255f, 24/255f, 0.81960785f));
			break;
		case 1:
			this.renderer.material.SetColor("_TintColor", new Color(255/255f, 255/255f,  0/255f, 0.3f));
			break;
		case 2:
			this.renderer.material.SetColor("_TintColor", new Color(255/255f, 102/255f,  0/255f, 0.35f));
			break;
		case 3:
			this.renderer.material.SetColor("_TintColor", new Color(255/255f, 0.1f, 0.1f, 0.35f));
			break;
		}
	}

	public virtual void SetColor()
	{
	}
}
