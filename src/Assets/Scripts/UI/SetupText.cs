/*
 * Shows a price as dollar text. Once a team is set, it recolors the text about once a second:
 * reddish while the team's cash is below the price, greenish otherwise.
 */
using UnityEngine;

[System.Serializable]
public class SetupText : MonoBehaviour {
    private int price = -1;
    private float time;
    private TeamManager team;
    private TextMesh tm;
    public void Start() {
        this.tm = ((TextMesh) GetComponent(typeof(TextMesh)));
        this.tm.color = new Color(1f, 1f, 1f, 1f);
    }
    public void SetTeam(TeamManager t) {
        this.team = t;
    }
    public void SetPrice(int i) {
        this.price = i;
        // Fetches the TextMesh here when SetPrice runs before Start has cached it.
        if (!this.tm) this.tm = ((TextMesh) GetComponent(typeof(TextMesh)));
        this.tm.text = "$" + this.price;
    }
    public void Update() {
        if (this.team && this.time < Time.time) {
            this.time = Time.time + 1f;
            if (this.team.Cash() < this.price) this.tm.color = new Color(1f, 0.5f, 0.5f, 0.9f);
            else this.tm.color = new Color(0.6f, 0.9f, 0.8f, 1f);
        }
    }
}
