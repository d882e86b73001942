// Level 0 as the scene holds it, built in code: what GrannyGrowSick finds by name and what the Inspector hands it.
// Art and sound are blank placeholders.
using System.Reflection;
using UnityEngine;

public static class Level0 {
	/// <summary>
	/// Replaced on each Build; Program.Play compares it with the game it holds to tell that a level
	/// was loaded, and looks items up in its growItems.
	/// </summary>
	public static GrannyGrowSick granny;

	/// <summary>
	/// Each object joins Host.objects as it is made, so objects that share a name, such as the
	/// three Waypoints or two GrandSons, differ only by order, and GameObject.Find returns the
	/// first active one.
	/// </summary>
	public static void Build() {
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		camera.transform.position = new Vector3(0, 1.6f, -4);
		Make("FloorGrid", null, Vector3.zero);
		Transform runPath = Make("RunPath", null, Vector3.zero).transform;
		Make("Waypoint", runPath, new Vector3(1.2f, 0, 1));
		Make("Waypoint", runPath, new Vector3(0, 0, 2.2f));
		Make("Waypoint", runPath, new Vector3(-1.2f, 0, 1));
		Make("center", null, new Vector3(0, 0, 0.4f));
		Transform items = Make("Items", null, Vector3.zero).transform;

		// Make takes world positions, so each part placed at Vector3.zero ends at local (0, 0.41,
		// 0) under this Room at y = -0.41.
		Transform room = Make("Room", null, new Vector3(0, -0.41f, 0)).transform;
		foreach (string part in new[] { "Floor", "BackWall", "LeftWall", "RightWall" })
			Make(part, room, Vector3.zero);
		GameObject billBoard = Make("BillBoard", null, new Vector3(0, 1.5f, 6));
		billBoard.AddComponent<Renderer>();

		GameObject grannyModel = Make("Granny", null, Vector3.zero);
		grannyModel.AddComponent<Animator>();
		Make("Body", grannyModel.transform, Vector3.zero).AddComponent<Renderer>().materials = new[] { new Material(), new Material(), new Material() };
		GameObject healthBar = Make("HealthBar", null, Vector3.zero);

		granny = new GameObject("Game").AddComponent<GrannyGrowSick>();
		granny.Granny = grannyModel.transform;
		granny.GrannyRightHand = Make("RightHand", grannyModel.transform, new Vector3(-0.2f, 0.6f, 0)).transform;
		// Made inactive, so GameObject.Find, which matches only active objects, cannot reach it;
		// the game gets it through this field.
		granny.Spotlight = Make("Spotlight", null, new Vector3(0, 3, 0), false).transform;
		granny.Room = room;
		granny.BillBoard = billBoard.transform;
		granny.health = healthBar.AddComponent<EnergyBar>();
		granny.healthRenderer = healthBar.AddComponent<EnergyBarToolkit.EnergyBarRenderer>();
		granny.healthRenderer.enabled = false;
		granny.grannySounds = Clips("granny", 7);
		granny.ambientSounds = Clips("ambient", 12);
		granny.buttonTexture = new Texture2D { name = "button" };
		granny.healupImage = new Texture2D { name = "healup" };
		granny.levelupImage = new Texture2D { name = "levelup" };
		// The stub curve joins keys with straight lines and overshoots 1: at 0.5 it gives 1.2 +
		// (0.9 - 1.2) * (0.5 - 0.4) / 0.3 = 1.1.
		granny.elasticCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.4f, 1.2f), new Keyframe(0.7f, 0.9f), new Keyframe(1, 1));
		// Both fields are non-public, so they are set by reflection; if either name is missing,
		// GetField returns null and the SetValue call throws.
		foreach (string style in new[] { "nostyle", "gameOverStyle" })
			typeof(GrannyGrowSick).GetField(style, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(granny, new GUIStyle());

		// The item models start inactive under Items, and a child counts as active only while it
		// and every parent are, so GameObject.Find skips them until they are switched on.
		GameObject fire = Make("Fire", items, new Vector3(-1.4f, 0, 1.2f), false), fireplace = Make("Fireplace", items, new Vector3(-1.6f, 0, 1.6f), false);
		foreach (GameObject model in new[] { fire, fireplace }) {
			model.AddComponent<Renderer>();
			Make("Flames", model.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		}
		GameObject sushi = Make("SushiTray", items, new Vector3(0.5f, 0.4f, -0.3f), false);
		// Six Sushi (i = 0 to 5), then three Stick; the offsets are world positions, so i = 8 sits
		// at world x 0.24, not beside the tray at x 0.5.
		for (int i = 0; i < 9; i++)
			Make(i < 6 ? "Sushi" : "Stick", sushi.transform, new Vector3(i * 0.03f, 0, 0));
		GameObject[] family = { Make("GrandSon", items, new Vector3(-2.5f, 0, 1), false), Make("GrandSon", items, new Vector3(-2.5f, 0, 1), false), Make("Cat", items, new Vector3(2, 0, 2), false) };
		foreach (GameObject member in family) {
			member.AddComponent<AudioSource>();
			if (member.name == "Cat") member.AddComponent<Animation>();
			else member.AddComponent<Animator>();
		}
		GameObject blanket = Make("Blanket", items, new Vector3(0, 0.3f, 0.3f), false), bigBed = Make("BigBed", items, new Vector3(0, 0, 0.6f), false);
		blanket.AddComponent<Renderer>();
		bigBed.AddComponent<Renderer>();

		// Slots run 0 to 5 in array order and place the buttons left to right; each healthPoints
		// array has six entries.
		granny.growItems = new[] {
			Item("Fire", 0, new[] { 5, 5, 5, 5, 5, 5 }, fire, fireplace),
			Item("Food", 1, new[] { 0, 6, 6, 4, 4, 4 }, Make("Rice", items, new Vector3(0.6f, 0.4f, -0.4f), false), sushi),
			Item("Family", 2, new[] { 10, 10, 4, 10, 4, 10 }, family),
			Item("Blanket", 3, new[] { 0, 8, 8, 8, 8, 0 }, blanket, bigBed),
			Item("Ice", 4, new[] { 0, 0, 0, 0, 0, 0 }, Make("Ice", items, new Vector3(1, 0.4f, -0.2f), false), Make("IceBag", items, new Vector3(1, 0.4f, -0.2f), false)),
			Item("Herb", 5, new[] { 0, 7, 7, 0, 7, 0 }, Make("Plant", items, new Vector3(-0.8f, 0.4f, -0.3f), false), Make("Glass", items, new Vector3(-0.7f, 0.4f, -0.3f), false)),
		};
	}

	static GameObject Make(string name, Transform parent, Vector3 position, bool active = true) {
		GameObject o = new GameObject(name);
		o.transform.parent = parent;
		o.transform.position = position;
		o.SetActive(active);
		return o;
	}

	static AudioClip[] Clips(string name, int count) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = new AudioClip { name = name + i };
		return clips;
	}

	// The item's button is one of six in a row at the foot of the 840 x 480 screen.
	static GrannyGrowSick.Item Item(string name, int slot, int[] healthPoints, params GameObject[] prefabs) {
		// Slot s starts at x = 15 + 137s, so slot 0 spans 15 to 135 and slot 5 spans 700 to 820,
		// leaving 17 pixels between buttons; y 400 to 470 lies in the bottom band of the 480-high
		// screen.
		return new GrannyGrowSick.Item {
			name = name, prefabs = prefabs, healthPoints = healthPoints, buttonEnabled = true,
			buttonTexture = new Texture2D { name = name }, buttonRect = new Rect(15 + slot * 137, 400, 120, 70)
		};
	}
}
