/*
 * Drives a unit's overhead status display. PrepareInfo hides everything, then shows the rank
 * marker for the level and a health bar when HP differs from maxHP. LateUpdate fixes the pivot's
 * orientation each frame while either could be visible.
 */
using System;
using UnityEngine;

[Serializable]
public class SoldierInfo : MonoBehaviour
{
	public int HP = 50;
	public int maxHP = 100;
	public int level;
	public GameObject[] rank;
	public GameObject pivot;
	public GameObject HPg;
	public GameObject HPr;
	
	public virtual void PrepareInfo()
	{
		for (int i=0; i<rank.Length; i++) rank[i].SetActive(false);

		HPr.SetActive(false);
		// Units with HP below 1 keep all markers hidden.
		if (HP < 1) return;

		// level is 1-based, so level 0 or a level past the array shows no rank marker.
		if (level > 0 && level <= rank.Length) rank[level-1].SetActive(true);

		if (HP != maxHP)
		{
			HPr.SetActive(true);
			float s = HP*1f/maxHP;
			var sc = HPg.transform.localScale;
			sc.x = s;
			HPg.transform.localScale = sc;
			// This keeps the bar's left edge at -0.5. For example, HP 50 of 100 gives scale 0.5
			// and centre -0.25.
			var pp = -0.5f+s/2;
			var lp = HPg.transform.localPosition;
			lp.x = pp;
			HPg.transform.localPosition = lp;
		}
	}

	public virtual void LateUpdate()
	{
		if (level > 0 || HP != maxHP)
		{
			var e = pivot.transform.eulerAngles;
			e.z = 0;
			pivot.transform.eulerAngles = e;
			e = pivot.transform.eulerAngles;
			e.y = -90;
			pivot.transform.eulerAngles = e;
			e = pivot.transform.eulerAngles;
			e.x = 45;
			pivot.transform.eulerAngles = e;
		}
	}
}
