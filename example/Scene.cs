// The start's scene: plays the engine's part of loading the game's scene. It makes the objects and
// prefabs in code, from blank placeholders, with the names, children, components and field values that
// the scripts look for. No game logic lives here.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every name set here is a lookup key: Player and the scripts reach these objects through
/// GameObject.Find, Transform.Find and GetComponent, so renaming or re-parenting one breaks them.
/// </summary>
public static class Scene {
	// The layer that the UI camera alone draws (Unity's built-in "UI").
	public const int UILayer = 5;
	/// <summary>
	/// These twelve names feed both the picture and the share-button textures in Build, so both
	/// arrays get twelve entries in this order.
	/// </summary>
	static readonly string[] signs = {"aries", "taurus", "gemini", "cancer", "leo", "virgo", "libra", "scorpio", "sagittarius", "capricorn", "aquarius", "pisces"};

	static GameObject Make(string name, GameObject parent, Vector3 localPosition) {
		GameObject go = new GameObject(name);
		// The parent is set before localPosition, so the position is measured from the parent; a
		// null parent leaves the object at the root.
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	// A visible placeholder: a renderer with the given material (a blank one when none).
	static GameObject Shape(string name, GameObject parent, Vector3 localPosition, Material material = null) {
		GameObject go = Make(name, parent, localPosition);
		// Without a given material, each shape gets its own blank one named after it; passing one
		// material shares it, as the runway guides and the score icons do.
		go.AddComponent<Renderer>().material = material ?? Blank(name);
		return go;
	}

	static Material Blank(string name) {
		// All blank materials use the same "Unlit/Texture" shader, and the material and its
		// texture both carry the given name.
		return new Material(Shader.Find("Unlit/Texture")) { name = name, mainTexture = Texture(name) };
	}

	static Texture Texture(string name) {
		return new Texture { name = name };
	}

	/// <summary>
	/// Hands back the same object, so a prefab can be made and assigned in one expression.
	/// </summary>
	static GameObject Prefab(GameObject go) {
		Host.KeepAsPrefab(go);
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 size, bool trigger) {
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// One runway has five gates along z. Each gate is a trigger box for the cube plus a frame of
	/// four solid walls, and MapManager finds every part by these names.
	/// </summary>
	static GameObject Runway() {
		GameObject runway = Make("runway", null, Vector3.zero);
		Material wire = Blank("wire");
		// The two guides share one material and stand at the first and last gate, z = 40 and 200.
		Shape("CubeWireMergeA", runway, new Vector3(0, 0, 40), wire);
		Shape("CubeWireMergeB", runway, new Vector3(0, 0, 200), wire);
		for (int i = 1; i <= 5; i++) {
			// Gate i stands at z = 40 * i; counting from 1 matches MapManager's lookups of
			// GoalTargetBox and Wall with j + 1.
			GameObject box = Make("GoalTargetBox" + i, runway, new Vector3(0, 0, 40 * i));
			Box(box, new Vector3(16, 16, 4), true);
			box.AddComponent<BreakTarget>();
			GameObject wall = Make("Wall" + i, runway, new Vector3(0, 0, 40 * i));
			// The side walls are 2 wide at x = -9 and 9, so they span -10 to -8 and 8 to 10; that
			// leaves an opening of 16, the trigger's width.
			Box(Shape("Leftwall", wall, new Vector3(-9, 0, 0)), new Vector3(2, 18, 4), false);
			Box(Shape("Rightwall", wall, new Vector3(9, 0, 0)), new Vector3(2, 18, 4), false);
			Box(Shape("Underwall", wall, new Vector3(0, -9, 0)), new Vector3(18, 2, 4), false);
			Box(Shape("Upperwall", wall, new Vector3(0, 9, 0)), new Vector3(18, 2, 4), false);
		}
		return Prefab(runway);
	}

	// A goal shape: a few unit cubes.
	static GameObject Goal(string name, params Vector3[] cubes) {
		// Each cube is a child named Cube at a whole-unit offset, and every goal has one at zero,
		// so the origin sits on a cube, not at the shape's middle.
		GameObject goal = Make(name, null, Vector3.zero);
		foreach (Vector3 cube in cubes) Shape("Cube", goal, cube);
		return Prefab(goal);
	}

	// An effect: a textured quad that carries the three effect scripts.
	static GameObject Effect(string name) {
		GameObject effect = Shape(name, null, Vector3.zero);
		Mesh mesh = new Mesh();
		// The mesh carries only UVs, one for each corner of a unit square.
		mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		effect.AddComponent<MeshFilter>().mesh = mesh;
		effect.AddComponent<EF_CameraZoffset>().camOffset = 5;
		EF_DefineMeshUV uv = effect.AddComponent<EF_DefineMeshUV>();
		uv.tile_U = 4;
		uv.tile_V = 4;
		effect.AddComponent<EF_LookAtCameraoffset>();
		return Prefab(effect);
	}

	static GameObject Marker(string name, GameObject parent) {
		GameObject marker = Shape(name, parent, Vector3.zero);
		// A marker is a visible shape that also carries an Animation component.
		marker.AddComponent<Animation>();
		return marker;
	}

	static void Layer(GameObject go, int layer) {
		go.layer = layer;
		// This recurses through all descendants, so it only covers children that already exist
		// when it is called.
		for (int i = 0; i < go.transform.childCount; i++) Layer(go.transform.GetChild(i).gameObject, layer);
	}

	static AudioClip Clip(string name) {
		return new AudioClip { name = name };
	}

	// Builds the scene and returns the main camera's object. The caller wakes it (Host.Wake).
	public static GameObject Build() {
		// Player.See finds this camera by its name.
		GameObject ui = Make("UICamera", null, Vector3.zero);
		ui.AddComponent<Camera>();

		// The camera starts at z = -800, while CameraManager's home below is z = -500; the tag is
		// what lets Camera.main return it.
		GameObject main = Make("Main Camera", null, new Vector3(0, 150, -800));
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		Make("Camera", main, Vector3.zero);

		// BreakTarget and InputManager find the sound manager by this name.
		GameObject sound = Make("SoundManager", null, Vector3.zero);
		SoundManager soundManager = sound.AddComponent<SoundManager>();
		soundManager.tap = Clip("tap");
		soundManager.success = Clip("success");
		soundManager.hit = Clip("hit");
		soundManager.opening = Clip("opening");
		soundManager.rotate = Clip("rotate");
		soundManager.BGM = Clip("BGM");
		soundManager.BGMRhythm = Clip("BGMRhythm");
		soundManager.button = Clip("button");
		soundManager.speedUp = Clip("speedUp");
		soundManager.score = Clip("score");
		soundManager.stageAppear = Clip("stageAppear");

		// One material serves both the Flame object and StageClearEffect.flameMaterial, so a
		// change made through either shows on the flame.
		Material flameMaterial = Blank("flame");
		GameObject flame = Shape("Flame", null, Vector3.zero, flameMaterial);
		GameObject playGames = Make("GooglePlayGames", null, Vector3.zero);
		playGames.AddComponent<GooglePlayGamesScript>();
		Make("DistSDK", null, Vector3.zero).AddComponent<DistSDK>();

		// The managers sit on the main camera's object, because InputManager reaches
		// CameraManager, MapManager, GameManager and GUIManager through its own GetComponent.
		GameManager gameManager = main.AddComponent<GameManager>();
		// BreakTarget looks for a child named Glass(Clone), which is the name Unity's Instantiate
		// gives a copy of this prefab.
		gameManager.glassPrefab = Prefab(Shape("Glass", null, Vector3.zero));
		gameManager.blinkEffect = Shape("BlinkEffect", ui, Vector3.zero);
		gameManager.blinkEffect.AddComponent<BlinkEffect>();
		gameManager.GooglePlayGames = playGames;

		GUIManager gui = main.AddComponent<GUIManager>();
		gui.skin = new GUISkin();
		gui.mainSkin = new GUISkin();
		gui.title = Texture("title");
		gui.credit1 = Texture("credit1");
		gui.credit2 = Texture("credit2");
		gui.shareButton = Texture("shareButton");
		gui.stopButton = Texture("stopButton");
		gui.playButton = Texture("playButton");
		gui.backButton = Texture("backButton");
		gui.buttonShadow = Texture("buttonShadow");
		gui.stopBox = Texture("stopBox");
		gui.cube = Texture("cube");
		gui.achievement = Texture("achievement");
		gui.pictures = signs.Select(Texture).ToArray();
		gui.snsButtonBG = Texture("snsButtonBG");
		gui.snsButtons = signs.Select(s => Texture("share " + s)).ToArray();

		MapManager map = main.AddComponent<MapManager>();
		// MapManager.CreateMap copies this prefab 47 times.
		map.runwayPrefab = Runway();
		// GetGoalPrefab takes stage modulo 4 here, so stage 5 gets Object01 and stage 8 gets
		// Object00.
		map.goalPrefabs = new[] {
			Goal("Object00", Vector3.zero, new Vector3(0, 0, 1)),
			Goal("Object01", Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0)),
			Goal("Object02", Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1)),
			Goal("Object03", Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 1, 0)),
		};

		CameraManager cameraManager = main.AddComponent<CameraManager>();
		// This is set before Host.Wake, because CameraManager.Awake copies it into the home
		// position.
		cameraManager.initPosition = new Vector3(0, 150, -500);
		// Camera tilts take one second of game time, which is 30 frames at Player's rate.
		cameraManager.rotateTimeToPictures = 1;

		main.AddComponent<InputManager>();
		main.AddComponent<CheckClear>().ClearRotation = new Vector3[5];

		GameObject score = Make("Score", ui, new Vector3(0, 5, 10));
		ScoreManager scoreManager = main.AddComponent<ScoreManager>();
		scoreManager.ScoreMaterial = Blank("score");
		// ScoreIcon1 to ScoreIcon5 sit at x = -2 to 2 (i - 3), and they share one material with
		// the bar.
		scoreManager.Scores = Enumerable.Range(1, 5).Select(i => Shape("ScoreIcon" + i, score, new Vector3(i - 3, 0, 0), scoreManager.ScoreMaterial)).ToArray();
		scoreManager.Bar = Shape("Bar", score, new Vector3(2.6f, 0, 0), scoreManager.ScoreMaterial);
		scoreManager.ScoreTimes = new float[] { 12, 16, 20, 24, 28 };

		StageClearEffect clear = main.AddComponent<StageClearEffect>();
		clear.effectPrefab = Effect("Effect");
		clear.scoreEffectPrefab = Effect("ScoreEffect");
		clear.shootingStarPrefab = Effect("ShootingStar");
		// Each ScorePosition stands where the score icon of the same number stands.
		clear.scores = Enumerable.Range(1, 5).Select(i => Make("ScorePosition" + i, score, new Vector3(i - 3, 0, 0))).ToArray();
		clear.wallLighting = Blank("wallLighting");
		clear.wallDefault = Blank("wallDefault");
		clear.wallForStartStage = Blank("wallForStartStage");
		clear.runwayFlameMaterial = Blank("runwayFlame");
		clear.flame = flame;
		clear.flameMaterial = flameMaterial;
		// Where a 48th runway would stand, in the map's view from the top floor's home.
		clear.ToBeContinued = Prefab(Shape("ToBeContinued", null, new Vector3(45, 3300, 0)));

		TutorialFinger finger = main.AddComponent<TutorialFinger>();
		// Tap and Flick hang under the UI camera; GoalTarget and Target are roots and start
		// inactive.
		finger.Tap = Marker("Tap", ui);
		finger.Flick = Marker("Flick", ui);
		finger.GoalTarget = Marker("GoalTarget", null);
		finger.Target = Marker("Target", null);
		finger.GoalTarget.SetActive(false);
		finger.Target.SetActive(false);
		// This runs last, after every child of the UI camera exists, so the blink effect, the
		// score row and the finger markers all land on layer 5.
		Layer(ui, UILayer);
		// The score effect prefab is a root object, so it needs its own call to reach the UI
		// layer.
		Layer(clear.scoreEffectPrefab, UILayer);
		return main;
	}
}
