// Stand-in for Unity's Social API and for the plug-ins that can't be had (iTween, SocialConnector, GreeServiceTracker, Google Play Games); each prints one line an event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Social {
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser => Active.localUser;
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}

	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
	}
}

// Moves the object in a straight line to the target ("x", "y", "z"; a missing axis keeps its value) over "time" after "delay".
public class iTween : MonoBehaviour {
	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}
	public static void MoveTo(GameObject target, Hashtable args) {
		iTween t = target.AddComponent<iTween>();
		t.StartCoroutine(t.Move(args));
	}
	static float Get(Hashtable h, string key, float value) => h.ContainsKey(key) ? Convert.ToSingle(h[key]) : value;
	IEnumerator Move(Hashtable h) {
		float time = Get(h, "time", 1), delay = Get(h, "delay", 0);
		if (delay > 0) yield return new WaitForSeconds(delay);
		Vector3 from = transform.position, to = new(Get(h, "x", from.x), Get(h, "y", from.y), Get(h, "z", from.z));
		for (float start = Time.time; Time.time - start < time;) {
			transform.position = Vector3.Lerp(from, to, (Time.time - start) / time);
			yield return null;
		}
		transform.position = to;
		Destroy(this);
	}
}

// The phone's share sheet.
public static class SocialConnector {
	public static void Share(string text, string url, string imagePath) => Host.Print("share: " + Line(text) + " | " + Line(url) + " | " + imagePath);
	static string Line(string s) => s.Replace("\r\n", " ").Replace('\n', ' ');
}

namespace GreeServiceTracker {
	public static class ServiceTracker {
		public static void SetUserId(string id) => Host.Print("tracker: user id " + id);
	}
}

namespace GooglePlayGames {
	// Sign-in succeeds; achievement progress adds up in memory.
	public class PlayGamesPlatform : ISocialPlatform {
		public static bool DebugLogEnabled;
		readonly Dictionary<string, int> totals = new();
		public static void Activate() => Social.Active = new PlayGamesPlatform();
		public ILocalUser localUser { get; } = new User();
		public void IncrementAchievement(string id, int steps, Action<bool> callback) {
			totals[id] = totals.GetValueOrDefault(id) + steps;
			Host.Print("play games: achievement " + id + " +" + steps + " = " + totals[id]);
			callback(true);
		}
		public void ShowAchievementsUI() => Host.Print("play games: achievements" + string.Concat(totals.Select(p => " " + p.Key + "=" + p.Value)));

		class User : ILocalUser {
			public void Authenticate(Action<bool> callback) { Host.Print("play games: signed in"); callback(true); }
		}
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer {
	public class Invitation { }
	public class TurnBasedMatch { }
}
