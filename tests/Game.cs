// Test helpers: start the example's scene on fresh progress, and play it as a person would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	public static GameObject Main;
	public static string Data;

	// A fresh engine and data folder holding the given progress, then the game started on it.
	public static GameObject Start(params (string key, int value)[] progress) {
		Host.Reset();
		Data = Path.Combine(Path.GetTempPath(), "cube-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Data);
		Host.SetFolders("", Data);
		foreach (var p in progress) PlayerPrefs.SetInt(p.key, p.value);
		PlayerPrefs.Save();
		return Main = Player.Start(Data);
	}

	// Quits the game, then starts it again on the progress it wrote.
	public static GameObject Restart() {
		Player.Quit();
		Host.Reset();
		return Main = Player.Start(Data);
	}

	// Past the tutorials, with the given next stage.
	public static GameObject Played(int nextStage, params (string, int)[] more) {
		return Start(more.Concat(new[] { ("nextStage", nextStage), ("SelectMapTutorial", 1), ("RotateTutorial", 1) }).ToArray());
	}

	public static T Get<T>() where T : Component {
		return Main.GetComponent<T>();
	}

	public static GameObject Cube {
		get { return Get<CameraManager>().target; }
	}

	public static bool Printed(string line) {
		return Host.Output.Contains(line);
	}

	public static void ToMap() {
		Player.Wait(0.5f);
		Player.Tap(320, 568);
		Player.Wait(1.5f);
	}

	// The pixel from the top-left where `screen` sees the object at that path, or null.
	public static string Seen(string path) {
		string line = Player.See().FirstOrDefault(l => l.StartsWith("see " + path + " at "));
		return line == null ? null : line.Split(" at ")[1].Split(" rotation")[0];
	}

	public static void TapObject(string path) {
		Vector3 pixel = Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position);
		Player.Tap(pixel.x, Screen.height - pixel.y);
	}

	// From the title to the given stage's runway, flying.
	public static void StartStage(int stage) {
		ToMap();
		TapObject("runway" + (stage + 1) + "/CubeWireMergeA");
		Player.Wait(2.2f);
	}

	public static bool WaitFor(Func<bool> done, float seconds = 30) {
		for (float t = 0; t < seconds && !done(); t += Player.FrameTime) Host.Frame(Player.FrameTime);
		return done();
	}

	static readonly Dictionary<string, Vector3> turns = new Dictionary<string, Vector3> {
		{ "up", -Vector3.right }, { "down", Vector3.right }, { "right", -Vector3.up }, { "left", Vector3.up } };

	// The flicks that bring the cube from one pose to another.
	public static List<string> Flicks(Quaternion from, Quaternion to) {
		var queue = new Queue<(Quaternion, List<string>)>();
		queue.Enqueue((from, new List<string>()));
		while (true) {
			var (pose, flicks) = queue.Dequeue();
			if (Quaternion.Angle(pose, to) < 1) return flicks;
			foreach (var turn in turns) queue.Enqueue((Quaternion.AngleAxis(90, turn.Value) * pose, flicks.Append(turn.Key).ToList()));
		}
	}

	// Flicks the cube into the pose of the current goal, then taps to speed it to the goal's box.
	public static void Match() {
		foreach (string flick in Flicks(Cube.transform.rotation, Quaternion.Euler(Get<CheckClear>().GetClearRotation()))) {
			Player.Flick(flick);
			Player.Wait(0.2f);
		}
		Player.Tap(320, 900);
	}

	// Flies the current stage through all five boxes.
	public static void ClearStage() {
		for (int box = 1; box <= 5; box++) {
			Match();
			WaitFor(() => Get<MapManager>().GetTargetIndex() >= box);
		}
		WaitFor(() => Get<GUIManager>().mapFlag);
	}
}
