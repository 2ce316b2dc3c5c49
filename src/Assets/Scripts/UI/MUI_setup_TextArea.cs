/*
 * Wraps the TextMesh's text at spaces so that no row exceeds width characters, while keeping the
 * line breaks it already had.
 */
using UnityEngine;

[System.Serializable]
public class MUI_setup_TextArea : MonoBehaviour
{
	public int width = 30;

	public void TextChanged()
	{
		TextMesh textMesh = (TextMesh)GetComponent(typeof(TextMesh));
		string[] lines = textMesh.text.Split('\n');
		for (int l = 0; l < lines.Length; l++)
		{
			string wrapped = string.Empty;
			string row = string.Empty;
			foreach (string word in lines[l].Split(' '))
			{
				// A word that would push the row past width starts a new row. With width 10, "aaa
				// bbbb cc" gives "aaa bbbb" (8) because 8+1+2 = 11. A word longer than width still
				// gets a row of its own and is not cut.
				if (row.Length > 0 && row.Length + 1 + word.Length > width)
				{
					wrapped += row + "\n";
					row = word;
				}
				else row = row.Length > 0 ? row + " " + word : word;
			}
			lines[l] = wrapped + row;
		}
		textMesh.text = string.Join("\n", lines);
	}
}
