/*
 * Sets its TextMesh to the translated language label plus " >>", first 0.1 seconds after start and
 * again whenever Trl.changed is set, clearing that shared flag afterward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class UpdateLanguageName : MonoBehaviour {
    public TextMesh text;
    public IEnumerator Start() {
        this.text = ((TextMesh) GetComponent(typeof(TextMesh)));
        yield return new WaitForSeconds(0.1f);
        this.text.text = Trl.Get("tLanguage") + " >>";
    }
	public void Update () 
	{
		if(Trl.changed)
		{
			Trl.changed 	= false;
			text.text 		= Trl.Get("tLanguage")+" >>";
		}
	}
}
