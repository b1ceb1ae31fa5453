// The start: plays the engine's part. It builds the scene, runs the frames (30 a second of game time)
// and turns the commands typed on standard input into touches: tap X Y, flick up|down|left|right,
// wait S, screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Player {
	public const float FrameTime = 1f / 30;
	const float SeeDistance = 800;

	// Sets the data folders, builds and wakes the scene, and runs its first frame.
	public static GameObject Start(string persistentData) {
		Directory.CreateDirectory(persistentData);
		Host.SetFolders(System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), persistentData);
		GameObject main = Scene.Build();
		Host.Wake();
		Host.Frame(FrameTime);
		return main;
	}

	public static void Wait(float seconds) {
		for (float t = 0; t < seconds - FrameTime / 2; t += FrameTime) Host.Frame(FrameTime);
	}

	// Pixels from the top-left corner.
	public static void Tap(float x, float y) {
		Drag(x, y, x, y);
	}

	public static void Flick(string direction) {
		float x = Screen.width / 2f, y = Screen.height / 2f;
		float dx = direction == "right" ? 1 : direction == "left" ? -1 : 0;
		float dy = direction == "down" ? 1 : direction == "up" ? -1 : 0;
		Drag(x, y, x + dx * Screen.width / 4f, y + dy * Screen.height / 4f);
	}

	static void Drag(float x, float y, float toX, float toY) {
		Host.Touch(x, y, true);
		Host.Frame(FrameTime);
		Host.Touch(toX, toY, true);
		Host.Frame(FrameTime);
		Host.Touch(toX, toY, false);
		Host.Frame(FrameTime);
	}

	// What the player sees: the GUI textures of the last frame, then the objects in view of the main camera and
	// then of the UI camera, nearest first.
	public static List<string> See() {
		List<string> lines = Host.Drawn.Where(d => d.alpha > 0 && d.rect.y < Screen.height && d.rect.y + d.rect.height > 0)
			.Select(d => string.Format("gui {0} at ({1:0}, {2:0}) size {3:0} x {4:0} alpha {5:0.00}", d.texture.name, d.rect.x, d.rect.y, d.rect.width, d.rect.height, d.alpha)).ToList();
		Seen(Camera.main, false, lines);
		Seen(GameObject.Find("UICamera").camera, true, lines);
		return lines;
	}

	// As a culling mask: the UI camera draws the UI layer alone, the main camera all the rest. A faded material is not seen.
	static void Seen(Camera camera, bool ui, List<string> lines) {
		var seen = Host.Objects().Where(o => o.activeInHierarchy && o.renderer != null && o.renderer.enabled && (o.layer == Scene.UILayer) == ui && o.renderer.material.color.a > 0)
			.Select(o => new { o, pixel = camera.WorldToScreenPoint(o.transform.position) })
			.Where(s => s.pixel.z > 0 && s.pixel.z < SeeDistance && s.pixel.x >= 0 && s.pixel.x <= Screen.width && s.pixel.y >= 0 && s.pixel.y <= Screen.height)
			.OrderBy(s => s.pixel.z);
		foreach (var s in seen)
			lines.Add(string.Format("see {0} at ({1:0}, {2:0}) rotation {3}", Path(s.o.transform), s.pixel.x, Screen.height - s.pixel.y, s.o.transform.eulerAngles));
	}

	// Quitting the game: Unity writes the prefs then.
	public static void Quit() {
		PlayerPrefs.Save();
	}

	static string Path(Transform t) {
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	// Runs one typed command; false when it is not one.
	public static bool Command(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 3 && words[0] == "tap") Tap(float.Parse(words[1]), float.Parse(words[2]));
		else if (words.Length == 2 && words[0] == "flick") Flick(words[1]);
		else if (words.Length == 2 && words[0] == "wait") Wait(float.Parse(words[1]));
		else if (words.Length == 1 && words[0] == "screen") See().ForEach(Console.WriteLine);
		else return words.Length == 0;
		return true;
	}
}

public static class Program {
	public static void Main(string[] args) {
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "cube-puzzle");
		Player.Start(data);
		Console.WriteLine("progress is kept in " + data);
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Player.Command(line.Trim())) Console.WriteLine("commands: tap X Y, flick up|down|left|right, wait S, screen");
		}
		Player.Quit();
	}
}
