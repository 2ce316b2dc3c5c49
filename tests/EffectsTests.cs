/*
 * Drives the screens' and maps' small behaviours through the test Host. Each test resets the Host
 * and builds its objects, either directly or inside Host.SceneBuilder, which runs when Host.Load
 * loads a level. It then advances frames or seconds and asserts on transforms, active flags, drawn
 * textures, audio and PlayerPrefs. Drawn reads the overlay's colour from the first texture in
 * Host.Drawn. Static game state such as Button.locked, the Platform flags and the zombieSFX fields
 * is set at the start of each test that relies on it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Make;

// The screens' and maps' effects and decorations, each on an object as its scene holds it.
public class EffectsTests
{
	/// <summary>
	/// Target for messages sent by name. Pick stores its argument in got, which stays -1 until a
	/// message arrives, so the assertions can tell a delivered param from no delivery.
	/// </summary>
	class Receiver : MonoBehaviour { public int got = -1; void Pick(int i) { got = i; } }

	/// <summary>
	/// Reads the pixel at (0, 0) of the first drawn texture, so it expects something to have been
	/// drawn and the overlay to be one flat colour.
	/// </summary>
	static Color Drawn() { return ((Texture2D)Host.Drawn[0]).GetPixel(0, 0); }

	[Fact]
	public void DialogClosedByEscapeFadesTheScreenDarkThenClearAndAFlashFadesOut()
	{
		// Button.locked is static and shared across tests, so it is cleared before the tap on
		// ButtonOK below.
		Host.Reset(); Button.locked = false;
		GameObject cam = null, dialog = null, buttons = null;
		Receiver shop = null;
		// The builder runs only when Host.Load loads the level; the captured outer variables let
		// the test reach the objects it made after loading.
		Host.SceneBuilder = level =>
		{
			cam = new GameObject("Camera");
			cam.AddComponent<FadeInOut>(); cam.AddComponent<FlashMat>();
			buttons = Obj("Buttons", cam);
			dialog = Obj("Dialog", cam);
			GameObject ok = Obj("ButtonOK", dialog);
			ok.AddComponent<MeshRenderer>(); ok.AddComponent<Button>().textMesh = ok.AddComponent<TextMesh>();
			Obj("Text", dialog).AddComponent<TextMesh>(); Obj("TextD", dialog).AddComponent<TextMesh>();
			dialog.AddComponent<DialogWindow>().buttons = buttons;
			shop = new GameObject("Shop").AddComponent<Receiver>();
		};
		Host.Load("menu");
		// One frame lets the components start; by then the dialog is expected to have hidden
		// itself.
		Host.Frame();
		Assert.False(dialog.activeSelf);
		var w = dialog.GetComponent<DialogWindow>();
		// SafeCameraPos is called before the dialog is shown. Setup hides the Buttons object and
		// leaves the camera at y 50, and closing the dialog must undo both.
		w.SafeCameraPos(); dialog.SetActive(true);
		// The dialog is wired to send Pick with 7 to the Shop object, so the tap on ButtonOK must
		// leave shop.got at 7.
		w.Setup("tNoMoney", "tGetMore", "tOK", shop.gameObject, "Pick", 7);
		Assert.False(buttons.activeSelf); Assert.Equal(50, cam.transform.position.y);
		Host.Tap(dialog.transform.Find("ButtonOK").gameObject);
		Assert.Equal(7, shop.got);

		// Escape is held for exactly one frame and then released, so the close is triggered once.
		Host.SetKey(KeyCode.Escape, true); Host.Frame(); Host.SetKey(KeyCode.Escape, false);
		// Timeline of the close: at 0.2 s the overlay is at least half opaque black (red 0); by
		// 0.35 s the dialog is closed and the camera is back at y 0; by 0.55 s the alpha has
		// dropped to between 0.01 and 0.5; by 0.75 s nothing is drawn.
		Host.Run(0.2f);
		Assert.True(Drawn().a > 0.5f && Drawn().r == 0);
		Host.Run(0.15f);
		Assert.False(dialog.activeSelf); Assert.True(buttons.activeSelf); Assert.Equal(0, cam.transform.position.y);
		Host.Run(0.2f);
		Assert.InRange(Drawn().a, 0.01f, 0.5f);
		Host.Run(0.2f);
		Assert.Empty(Host.Drawn);

		// FlashRed is sent by name with 0.5. On the next frame the overlay is pure red with alpha
		// between 0.5 and 0.6, and 0.6 s later it is gone.
		cam.SendMessage("FlashRed", 0.5f);
		Host.Frame();
		Assert.True(Drawn().r == 1 && Drawn().g == 0); Assert.InRange(Drawn().a, 0.5f, 0.6f);
		Host.Run(0.6f);
		Assert.Empty(Host.Drawn);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MapDecorationsMoveBlinkAndGo()
	{
		// The seed is fixed so any random choices made by the components repeat from run to run.
		Host.Reset(); Random.seed = 1;
		// Police_StartLights is expected to instantiate this registered object; its clone is found
		// later by the "(Clone)" suffix, at the car's position.
		Host.Register("PoliceLights", new GameObject("PoliceLights"));
		GameObject heli = Obj("Helicopter"), river = Obj("River"), fan = Obj("Fan"), look = Obj("Look"), car = Obj("Car"),
			fire = Obj("Fire"), lamp = Obj("Lamp"), light = Obj("Light", lamp);
		var h = heli.AddComponent<Helicopter>();
		h.rotor = Obj("Rotor", heli).transform;
		river.transform.position = new Vector3(54, 0, 0); river.AddComponent<River>();
		fan.AddComponent<Rotate>();
		look.AddComponent<LookAtObject>().obj = heli.transform;
		car.transform.position = new Vector3(7, 0, 7); car.AddComponent<Police_StartLights>();
		fire.AddComponent<Fire>().time = 3;
		lamp.AddComponent<MeshRenderer>();
		var l = lamp.AddComponent<Lamp>();
		l.pLight = light; l.bBlinking = true;
		// A first frame lets every component start before the helicopter gets its target.
		Host.Frame();
		h.SetTarget(new Vector3(40, 0, 0), false);
		int blinks = 0;
		// Counts changes of the lamp's light over the first 4 s of game time, starting from lit.
		// Two or more changes mean it went off and came on again.
		for (bool lit = true; Time.time < 4; Host.Frame())
			if (light.activeSelf != lit) { lit = !lit; blinks++; }
		Assert.True(blinks >= 2);
		Assert.True(heli.transform.position.y > 0);
		// The river started at x 54 and is expected near 26..28 after about 4 s.
		Assert.InRange(river.transform.position.x, 26, 28);
		// The fan's forward started at +z; ending near -z means it has turned round.
		Assert.True(fan.transform.forward.z < -0.9f);
		Assert.True(Vector3.Dot(look.transform.forward, heli.transform.position.normalized) > 0.999f);
		Assert.Equal(new Vector3(7, 0, 7), GameObject.Find("PoliceLights(Clone)").transform.position);
		Assert.Null(car.GetComponent<Police_StartLights>());
		// A destroyed GameObject converts to false through Unity's bool operator, so the Fire with
		// time 3 must be gone within the 4 s.
		Assert.False(fire);
		// Hit carries a Vector4; with 10 in w, the lamp is expected to be destroyed by the next
		// frame.
		lamp.SendMessage("Hit", new Vector4(0, 0, 0, 10));
		Host.Frame();
		Assert.False(lamp);
		// After 12 more seconds the helicopter has landed (y 0) near its target x of 40, and its
		// state is back to 0.
		Host.Run(12);
		Assert.Equal(0, heli.transform.position.y); Assert.InRange(heli.transform.position.x, 36, 41);
		Assert.Equal(0, h.state);
	}

	[Fact]
	public void ScreenDecorationsFitTheScreenPulseScrollAndPaint()
	{
		// The expected side positions below, 4 and 5, hold for this 1280 by 720 screen.
		Host.Reset(); Host.SetScreen(1280, 720); Button.locked = false;
		GameObject side = Obj("Side"), corner = Obj("Corner"), water = Obj("Water"), info = Obj("Info");
		side.transform.localPosition = corner.transform.localPosition = new Vector3(3, 0, 0);
		side.AddComponent<MoveToSide>();
		corner.AddComponent<MoveMenuButtonToSide>().offset = 2;
		water.AddComponent<MeshRenderer>(); water.AddComponent<OffsetTexture>();
		info.AddComponent<Pulse>();
		var houses = new List<GameObject>();
		for (int i = 0; i < 5; i++) { houses.Add(Obj("House")); houses[i].AddComponent<MeshRenderer>(); houses[i].AddComponent<Repaint>(); }
		Host.Frame();
		// Both objects start at x 3: MoveToSide is expected to put Side at 4, and
		// MoveMenuButtonToSide with offset 2 to put Corner at 5, each checked to 3 decimal places.
		Assert.Equal(4, side.transform.localPosition.x, 3); Assert.Equal(5, corner.transform.localPosition.x, 3);
		// The five Repaint houses must not all share one colour: at least one must differ from the
		// first.
		Assert.Contains(houses, x => !x.renderer.material.color.Equals(houses[0].renderer.material.color));

		info.SendMessage("PulseOn");
		var offsets = new HashSet<float>();
		float biggest = 0;
		// Over 50 frames, collects the water texture's x offsets and the largest scale of the
		// pulsing Info. More than two distinct offsets means the texture scrolls, and a scale
		// above 1.15 means the pulse grew.
		for (int i = 0; i < 50; i++, Host.Frame())
		{
			offsets.Add(water.renderer.material.GetTextureOffset("_MainTex").x);
			biggest = Mathf.Max(biggest, info.transform.localScale.x);
		}
		Assert.True(offsets.Count > 2 && biggest > 1.15f);
		// PulseOff brings the scale back to one at once, with no frame in between.
		info.SendMessage("PulseOff");
		Assert.Equal(Vector3.one, info.transform.localScale);

		// Marked as an asset so it serves as the prefab that Generate copies for each button.
		var prefab = new GameObject("Btn"); Host.MarkAsset(prefab);
		prefab.AddComponent<MeshRenderer>(); prefab.AddComponent<Button>().textMesh = prefab.AddComponent<TextMesh>();
		var m = Obj("Buttons").AddComponent<ButtonManager>();
		var got = Obj("Upgrades").AddComponent<Receiver>();
		// For this origin and step, button 2 is expected at (0, -1, 0).
		m.Generate(Vector3.zero, new Vector2(2, -1), 2, 3, prefab);
		// Points button 2 at Pick on Upgrades with 4, which the tap must then deliver.
		m.SetParentFunParam(2, got.gameObject, "Pick", 4);
		Assert.Equal(new Vector3(0, -1, 0), m.GetButton(2).transform.position);
		Host.Tap(m.GetButton(2).gameObject);
		Assert.Equal(4, got.got);
	}

	[Fact]
	public void PlatformComponentsRemoveWhatTheyShould()
	{
		// noAds is set before loading, so the RemoveWhenHasKey keyed noAds removes its object
		// while the one keyed other stays.
		Host.Reset(); PlayerPrefs.SetInt("noAds", 1);
		var go = new Dictionary<string, GameObject>();
		Host.SceneBuilder = level =>
		{
			foreach (string n in new[] { "Mobile", "Amazon", "Shop", "Key", "NoKey" }) go[n] = new GameObject(n);
			go["Mobile"].AddComponent<MobileOnly>(); go["Amazon"].AddComponent<DestroyOnAmazon>(); go["Shop"].AddComponent<HideWhenNoShop>();
			go["Key"].AddComponent<RemoveWhenHasKey>().key = "noAds"; go["NoKey"].AddComponent<RemoveWhenHasKey>().key = "other";
			new GameObject("Exit").AddComponent<Exitting>();
		};
		Host.Load("menu"); Host.Frame();
		Assert.False(go["Mobile"]); Assert.False(go["Key"]); Assert.True(go["NoKey"]);
		// With the Platform flags off, DestroyOnAmazon removes only itself and leaves its object.
		Assert.True(go["Amazon"] && go["Amazon"].GetComponent<DestroyOnAmazon>() == null);
		// Exitting is expected to ask the Host to quit as soon as it starts.
		Assert.True(go["Shop"].activeSelf); Assert.True(Host.QuitAsked);
		// The Platform flags are static, so finally clears them even if the load throws. The
		// second load rebuilds the scene with fresh objects in go; with the flags on, these are
		// destroyed or hidden.
		Platform.amazon = Platform.noShop = true;
		try { Host.Load("menu"); Host.Frame(); }
		finally { Platform.amazon = Platform.noShop = false; }
		Assert.False(go["Amazon"]); Assert.False(go["Shop"].activeSelf);
	}

	[Fact]
	public void MusicKeepsOneInstanceAndFollowsTheSettingsAndZombieSoundsPlayOnce()
	{
		// MusicManager.Play(0) and zombieSFX.play are static, so both are set before any scene
		// loads.
		Host.Reset(); MusicManager.Play(0); zombieSFX.play = false;
		// Settings read from PlayerPrefs; with these values the music volume is expected to be
		// 0.25 and the gun's 0.4.
		PlayerPrefs.SetFloat("MUI_dataF3", 0.5f); PlayerPrefs.SetFloat("MUI_dataF1", 0.4f);
		GameObject sfx = null, gun = null;
		Host.SceneBuilder = level =>
		{
			var m = new GameObject("Music"); m.AddComponent<AudioSource>();
			m.AddComponent<MusicManager>().clip = new[] { new AudioClip("menu", 0) };
			sfx = new GameObject("SFX"); sfx.AddComponent<AudioSource>();
			var z = sfx.AddComponent<zombieSFX>();
			z.sfx = new[] { new AudioClip("bite", 1) }; z.sfxBoss = new AudioClip("boss", 1);
			gun = new GameObject("Gun"); gun.AddComponent<AudioSource>(); gun.AddComponent<VolumeSetup>();
		};
		// Both loads build a Music object, yet a single MusicManager is expected to remain: the
		// one whose audio is checked below.
		Host.Load("menu"); Host.Frame(); Host.Load("level"); Host.Frame();
		AudioSource music = ((MusicManager)Assert.Single(Object.FindObjectsOfType(typeof(MusicManager)))).audio;
		Assert.True(music.isPlaying); Assert.Equal(0.25f, music.volume); Assert.Equal(0.4f, gun.audio.volume);
		// Turning MUI_data3 off stops the music by the next frame and turning it on restarts it.
		// MusicManager.Play(1) and Play(0) stop and restart it in the same way.
		PlayerPrefs.SetInt("MUI_data3", 0); Host.Frame();
		Assert.False(music.isPlaying);
		PlayerPrefs.SetInt("MUI_data3", 1); Host.Frame();
		Assert.True(music.isPlaying);
		MusicManager.Play(1); Host.Frame();
		Assert.False(music.isPlaying);
		MusicManager.Play(0); Host.Frame();
		Assert.True(music.isPlaying);

		// A sound request is made only through statics. On the next frame, play is cleared, the
		// SFX object moves to playPos and plays the boss clip.
		zombieSFX.play = zombieSFX.boss = true; zombieSFX.playPos = new Vector3(3, 0, 4);
		Host.Frame();
		Assert.False(zombieSFX.play); Assert.Equal("boss", sfx.audio.clip.name); Assert.True(sfx.audio.isPlaying);
		Assert.Equal(new Vector3(3, 0, 4), sfx.transform.position);
		// With MUI_data2 off, a new request is still cleared, but nothing plays.
		sfx.audio.Stop(); PlayerPrefs.SetInt("MUI_data2", 0); zombieSFX.play = true;
		Host.Frame();
		Assert.False(zombieSFX.play || sfx.audio.isPlaying);
		Assert.Empty(Host.Errors);
	}
}
