/*
 * One frame after start, replaces the text and colour with a translated description when
 * MissionManager.difficulty is 1.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DifficultyLevelMapDescription : MonoBehaviour
{
	public Color textColor;

	public virtual IEnumerator Start()
	{
		yield return null;
		if (MissionManager.difficulty == 1)
		{
			TextMesh tm = (TextMesh)GetComponent(typeof(TextMesh));
			tm.text = Trl.Get("tDifficultyLevelDescription");
			tm.color = textColor;
		}
	}
	
}
