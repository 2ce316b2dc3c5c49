/*
 * Replaces its TextMesh text with the Trl translation and notifies the object through TextChanged.
 * TranslateFromStart takes the current text as the new source.
 */
using UnityEngine;

[System.Serializable]
public class ch : MonoBehaviour {
    private string oryginalText = string.Empty;
    public void Start() {
        this.Translate();
    }
    public void Translate() {
        TextMesh text = ((TextMesh) GetComponent(typeof(TextMesh)));
        if (!text) return;
        // Keeps the first untranslated text as the lookup key, so repeated calls never translate
        // an already translated string.
        if (this.oryginalText == string.Empty) this.oryginalText = text.text;
        text.text = Trl.Get(this.oryginalText);
        text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
    }
    public void TranslateFromStart() {
        TextMesh text = ((TextMesh) GetComponent(typeof(TextMesh)));
        this.oryginalText = text.text;
        this.Translate();
    }
}
