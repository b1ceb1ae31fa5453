// One test a job, through the example's scene, as the player or the outside world sees it.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
	/// <summary>
	/// Host.Frame clears Host.Drawn when each frame starts, so this only sees what the last frame's
	/// GUI drew, and a texture faded to alpha 0 counts as not drawn.
	/// </summary>
	static bool Drawn(string texture) {
		return Host.Drawn.Any(d => d.texture.name == texture && d.alpha > 0);
	}

	/// <summary>
	/// Host.Copy appends "(Clone)" to an instantiated object's name, so the glass is looked up
	/// under that name.
	/// </summary>
	static Renderer Glass(int stage, int box) {
		return GameObject.Find("runway" + stage + "/GoalTargetBox" + box + "/Glass(Clone)").renderer;
	}

	[Fact]
	public void TitleTapStartsTheGame() {
		Game.Start();
		Player.Wait(1);
		Assert.True(Drawn("title"));
		Player.Tap(320, 568);
		Player.Wait(1.5f);
		Assert.True(Game.Printed("sound: BGM") && Game.Printed("sound: BGMRhythm"));
		// Game.Get reads components from Main, so Main holds the CameraManager, and this checks
		// that the camera is back where it starts.
		Assert.Equal(Game.Get<CameraManager>().initPosition, Game.Main.transform.position);
		Assert.True(Game.Get<GUIManager>().snsReadyFlag);
		Assert.False(Drawn("title"));
	}

	[Fact]
	public void MapTutorialThenStageChoice() {
		Game.Start();
		Game.ToMap();
		// Seen returns the text of the screen listing, so the pixel is compared as the exact
		// string.
		Assert.Equal("(227, 789)", Game.Seen("UICamera/Tap"));
		Assert.Null(Game.Seen("UICamera/Score/ScoreIcon1"));
		Game.TapObject("runway1/CubeWireMergeA");
		Player.Wait(2.2f);
		Assert.True(Game.Get<GUIManager>().stageFlag);
		Assert.Null(Game.Seen("UICamera/Tap"));
		Assert.Equal("(123, 76)", Game.Seen("UICamera/Score/ScoreIcon1"));
		Assert.Equal(1, PlayerPrefs.GetInt("SelectMapTutorial"));

		// Played(1) starts again on fresh progress with stage 1 next, and runway numbers are stage
		// + 1. Runway2 can be chosen, but tapping runway3 must leave the map showing.
		Game.Played(1);
		Game.ToMap();
		Game.TapObject("runway3/CubeWireMergeA");
		Player.Wait(0.5f);
		Assert.True(Game.Get<GUIManager>().mapFlag);
		Game.TapObject("runway2/CubeWireMergeA");
		Player.Wait(2.2f);
		Assert.Equal(1, Game.Get<MapManager>().GetStage());
		Assert.True(Game.Get<GUIManager>().stageFlag);
	}

	[Fact]
	public void FlyingAStage() {
		Game.Played(0);
		Game.StartStage(0);
		Assert.InRange(Game.Get<StageClearEffect>().wallForStartStage.GetFloat("_Alpha"), 0, 0.1f);
		// Game's turns table maps "up" to -right, so one flick is a -90 degree turn about x.
		// Precision 3 rounds the angle to three decimals, so it must be under about 0.0005
		// degrees.
		Player.Flick("up");
		Player.Wait(0.3f);
		Assert.Equal(0, Quaternion.Angle(Quaternion.AngleAxis(-90, Vector3.right), Game.Cube.transform.rotation), 3);
		Player.Flick("left");
		Player.Wait(0.3f);
		// Each flick turns about a world axis, so the new quarter turn multiplies on the left of
		// the pose already reached.
		Assert.Equal(0, Quaternion.Angle(Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(-90, Vector3.right), Game.Cube.transform.rotation), 3);

		Game.Match();
		Assert.True(Game.Printed("sound: speedUp"));
		float z = Game.Main.transform.position.z;
		Player.Wait(0.2f);
		// Match ends with a tap that speeds the flight, so within 0.2 seconds z must grow by more
		// than 4.
		Assert.True(Game.Main.transform.position.z - z > 4);
		Assert.True(Game.WaitFor(() => Game.Get<MapManager>().GetTargetIndex() == 1, 5));
		Assert.False(Glass(1, 1).enabled);
		Assert.True(Game.Printed("sound: success"));
		Player.Wait(0.1f);
		Assert.NotNull(GameObject.Find("runway1/GoalTargetBox2/Object00(Clone)"));
		Assert.Null(GameObject.Find("runway1/GoalTargetBox1/Object00(Clone)"));

		// A tap without flicking sends the cube into box 2 in the wrong pose. The hit turns that
		// glass half-transparent red and returns to the map.
		Player.Tap(320, 900);
		Assert.True(Game.WaitFor(() => Game.Printed("sound: hit"), 5));
		Assert.Equal(new Color(1, 0, 0, 0.5f), Glass(1, 2).material.color);
		Assert.True(Game.WaitFor(() => Game.Get<GUIManager>().mapFlag, 3));
		Assert.Equal(Game.Get<CameraManager>().initPosition, Game.Main.transform.position);
	}

	[Fact]
	public void RotationTutorialClearsTheFirstBox() {
		// Only the map tutorial is marked done here. The first flight is left to end in a hit and
		// a return to the map, and the finger checks are made on the second flight.
		Game.Start(("nextStage", 0), ("SelectMapTutorial", 1));
		Game.StartStage(0);
		Assert.True(Game.WaitFor(() => Game.Printed("sound: hit"), 10) && Game.WaitFor(() => Game.Get<GUIManager>().mapFlag, 3));
		Game.TapObject("runway1/CubeWireMergeA");
		Player.Wait(2.2f);
		TutorialFinger finger = Game.Get<TutorialFinger>();
		// Euler(270, 270, 0) is AngleAxis(270, up) * AngleAxis(270, right). The flick "up" gives
		// the right factor, AngleAxis(90, -right), and "right" then multiplies on AngleAxis(90,
		// -up), which is the up factor.
		Assert.Equal(new Vector3(270, 270, 0), Game.Get<CheckClear>().GetClearRotation());
		Assert.True(finger.Flick.activeSelf && finger.GoalTarget.activeSelf);
		Assert.Equal(finger.rotateUpPosition, finger.Flick.transform.localPosition);
		Player.Flick("up");
		Player.Wait(0.6f);
		Assert.Equal(0, Quaternion.Angle(Quaternion.AngleAxis(-90, Vector3.right), Game.Cube.transform.rotation), 3);
		Assert.Equal(finger.rotateRightPosition, finger.Flick.transform.localPosition);
		Player.Flick("right");
		Player.Wait(0.2f);
		Assert.True(finger.Tap.activeSelf && finger.Target.activeSelf);
		Player.Tap(320, 900);
		Player.Wait(0.1f);
		Assert.False(finger.Tap.activeSelf);
		Assert.True(Game.WaitFor(() => Game.Get<MapManager>().GetTargetIndex() == 1, 5));
		Assert.False(Glass(1, 1).enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("RotateTutorial"));
	}

	[Fact]
	public void StageClearScoresAndUnlocks() {
		Game.Played(0);
		Game.StartStage(0);
		Game.ClearStage();
		int score = Game.Get<ScoreManager>().GetScore();
		Assert.InRange(score, 1, 5);
		// One "sound: score" line is printed for each point, so a score of 3 means exactly three
		// such lines.
		Assert.Equal(score, Host.Output.Count(line => line == "sound: score"));
		Assert.Equal(score, PlayerPrefs.GetInt("scoreInStage0"));
		Assert.Equal(1, PlayerPrefs.GetInt("nextStage"));
		Assert.True(Game.Printed("sound: stageAppear"));
		Assert.True(GameObject.Find("runway2/CubeWireMergeA").renderer.enabled);
		// The number of runway1 walls whose left side is lit must equal the score.
		Assert.Equal(score, Enumerable.Range(1, 5).Count(i => GameObject.Find("runway1/Wall" + i + "/Leftwall").renderer.enabled));
		Material lighting = Game.Get<StageClearEffect>().wallLighting;
		// Assert.Same needs the very same material instance, so a change to its alpha shows on
		// every wall that uses it.
		Assert.Same(lighting, GameObject.Find("runway2/Wall1/Leftwall").renderer.material);
		float alpha = lighting.GetFloat("_Alpha");
		Player.Wait(0.3f);
		Assert.NotEqual(alpha, lighting.GetFloat("_Alpha"));
	}

	[Fact]
	public void FloorsAndTheEnd() {
		Game.Played(3);
		Game.StartStage(3);
		float home = Game.Get<CameraManager>().GetHomePosition().y;
		Game.ClearStage();
		Player.Wait(1.5f);
		Assert.Equal(home + 300, Game.Get<CameraManager>().GetHomePosition().y);
		// Precision 2 compares the camera's height rounded to two decimals.
		Assert.Equal(home + 300, Game.Main.transform.position.y, 2);
		Assert.Equal(450, GameObject.Find("Flame").transform.position.y, 2);
		Assert.True(Game.Printed("play games: achievement ACHIEVEMENT_ID_1 +5 = 5"));
		// Restart quits and starts again on the saved progress, so BlinkFlag has to have been
		// written to storage.
		Game.Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("BlinkFlag"));

		// Played resets the host, which clears Host.Output, so the achievement line for stage 46
		// must come from this run.
		Game.Played(46);
		Game.StartStage(46);
		Game.ClearStage();
		Assert.NotNull(Game.Seen("ToBeContinued(Clone)"));
		Assert.True(Game.Printed("play games: achievement ACHIEVEMENT_ID_12 +5 = 5"));
	}

	[Fact]
	public void PausePlayAndBack() {
		Game.Played(1);
		Game.StartStage(0);
		Player.Tap(600, 100);
		// Host.Frame multiplies each step by Time.timeScale, so at 0 no time passes and the
		// position must stay the same over the second of waiting.
		Assert.Equal(0, Time.timeScale);
		Vector3 at = Game.Main.transform.position;
		Player.Wait(1);
		Assert.Equal(at, Game.Main.transform.position);
		Assert.False(Game.Printed("sound: speedUp"));
		Assert.True(Drawn("stopBox"));
		Player.Tap(320, 400);
		Assert.Equal(1, Time.timeScale);
		Player.Tap(600, 100);
		Player.Tap(320, 680);
		// Going back to the map from the pause must not count as a hit, so box 1's glass stays
		// uncoloured and no hit sound is printed.
		Assert.NotEqual(new Color(1, 0, 0, 0.5f), Glass(1, 1).material.color);
		Assert.True(Game.WaitFor(() => Game.Get<GUIManager>().mapFlag, 3));
		Assert.False(Game.Printed("sound: hit"));
	}

	[Fact]
	public void PicturesAndSharing() {
		Game.Played(4, ("BlinkFlag", 1));
		Game.ToMap();
		Player.Wait(1);
		Player.Tap(600, 100);
		Player.Wait(1.5f);
		Assert.True(Drawn("aries") && !Drawn("taurus"));
		Assert.Equal("(439, 235)", Game.Seen("UICamera/Tap"));
		Player.Tap(438, 208);
		Player.Wait(0.1f);
		Assert.True(Drawn("share aries"));
		Player.Tap(320, 450);
		string picture = Path.Combine(Game.Data, "aries.png");
		// Share prints the text, the link and the image path separated by " | ", so the path is at
		// the end of the last line.
		string share = Host.Output.Last();
		Assert.StartsWith("share: Present positon : Aries ", share);
		Assert.Contains("play.google.com/store/apps/details?id=YOUR_APP_ID", share);
		Assert.EndsWith(picture, share);
		Assert.True(File.Exists(picture));
		Player.Tap(50, 1000);
		Player.Wait(0.1f);
		Assert.False(Drawn("share aries"));
		Game.Restart();
		Assert.Equal(1, PlayerPrefs.GetInt("ConstellationTutorial"));
		Assert.Equal(0, PlayerPrefs.GetInt("BlinkFlag"));
	}

	[Fact]
	public void AchievementsButton() {
		Game.Played(4);
		Game.ToMap();
		Player.Wait(1);
		Player.Tap(50, 50);
		// Printed needs an exact match. The line carries no " id=total" entries because no
		// achievement has been added in this run.
		Assert.True(Game.Printed("play games: achievements"));
	}

	[Fact]
	public void PlayGamesSignInAndProgress() {
		Game.Start();
		Assert.True(Game.Printed("play games: signed in"));
		GameObject.Find("GooglePlayGames").SendMessage("Achievement", 2);
		GameObject.Find("GooglePlayGames").SendMessage("Achievement", 2);
		// Each message adds 5 steps to ACHIEVEMENT_ID_2, so the totals are 5 and then 10. The full
		// listing must show 10 as its only entry.
		Assert.True(Game.Printed("play games: achievement ACHIEVEMENT_ID_2 +5 = 10"));
		Assert.True(Game.Printed("play games: achievements ACHIEVEMENT_ID_2=10"));
	}

	[Fact]
	public void TrackerGetsTheDeviceId() {
		Game.Start();
		Assert.True(Game.Printed("tracker: user id " + SystemInfo.deviceUniqueIdentifier));
	}

	[Fact]
	public void SoundsAndRhythm() {
		Game.Start();
		SoundManager sound = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		foreach (string clip in new[] { "tap", "success", "hit", "opening", "rotate", "BGM", "BGMRhythm", "button", "speedUp", "score", "stageAppear" }) {
			Host.Output.Clear();
			// The method name is "Play" followed by the clip name with its first letter raised,
			// for example "speedUp" becomes "PlaySpeedUp". Each call must print exactly one line.
			sound.SendMessage("Play" + char.ToUpper(clip[0]) + clip.Substring(1));
			Assert.Equal(new[] { "sound: " + clip }, Host.Output);
		}
		Game.Played(1);
		Game.StartStage(0);
		AudioSource rhythm = GameObject.Find("SoundManager").GetComponents<AudioSource>().First(s => s.clip.name == "BGMRhythm");
		Assert.Equal(1, rhythm.volume);
		Player.Tap(600, 100);
		Player.Tap(320, 680);
		Player.Wait(2.1f);
		Assert.Equal(0, rhythm.volume);
		// After the volume is raised and then lowered again, waiting 2.1 seconds must bring it
		// back to 0.
		rhythm.gameObject.SendMessage("VolumeUpBGMRhythm");
		Player.Wait(0.5f);
		rhythm.gameObject.SendMessage("VolumeDownBGMRhythm");
		Player.Wait(2.1f);
		Assert.Equal(0, rhythm.volume);
	}

	[Fact]
	public void ShareButtonBlinks() {
		Game.Played(4, ("BlinkFlag", 1));
		Game.ToMap();
		// The blink must show at (576, 57) and then disappear, each within a second. After the tap
		// at (600, 100) it must stay hidden for 1.5 seconds.
		Assert.True(Game.WaitFor(() => Game.Seen("UICamera/BlinkEffect") == "(576, 57)", 1) && Game.WaitFor(() => Game.Seen("UICamera/BlinkEffect") == null, 1));
		Player.Tap(600, 100);
		Assert.False(Game.WaitFor(() => Game.Seen("UICamera/BlinkEffect") != null, 1.5f));
	}

	[Fact]
	public void ProgressIsReadAtTheNextStart() {
		// With stage 5 next, runway6 is the last one shown. A score of 3 in stage 0 lights the
		// first three upper walls of runway1.
		Game.Played(5, ("scoreInStage0", 3));
		Assert.Equal(450, Game.Get<CameraManager>().GetHomePosition().y);
		Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(1, 5).Select(i => GameObject.Find("runway1/Wall" + i + "/Upperwall").renderer.enabled));
		Assert.True(GameObject.Find("runway6/CubeWireMergeA").renderer.enabled);
		Assert.False(GameObject.Find("runway7/CubeWireMergeA").renderer.enabled);
		// The next runway, runway7, is hidden, and its first box's collider is off.
		Assert.False(GameObject.Find("runway7/GoalTargetBox1").collider.enabled);
	}
}
