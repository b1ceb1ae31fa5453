// The rules the jobs rest on: the pose check, the goals drawn, the score, the clear effect, the effects.
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests {
	/// <summary>
	/// Records where its object sits at the moment it is about to be rendered, so a test can
	/// compare that with the position the object keeps between frames.
	/// </summary>
	class Probe : MonoBehaviour {
		public Vector3 drawnAt;

		void OnWillRenderObject() {
			drawnAt = transform.position;
		}
	}

	/// <summary>
	/// Returns "clear" or "over" depending on which CheckClear callback fires for a cube of the
	/// given shape held at the given pose, or null if neither fires. The goal is written after
	/// Reset because Reset draws fresh goals into ClearRotation and would replace it.
	/// </summary>
	static string Checked(string shape, Vector3 goal, Vector3 pose) {
		CheckClear check = Game.Get<CheckClear>();
		GameObject cube = new GameObject(shape + "(Clone)");
		cube.transform.rotation = Quaternion.Euler(pose);
		Game.Main.SendMessage("SetRotateTarget", cube);
		check.Reset();
		check.ClearRotation[0] = goal;
		string result = null;
		check.OnTargetClear = () => result = "clear";
		check.OnGameOver = () => { result = "over"; return Enumerable.Empty<object>().GetEnumerator(); };
		check.Check();
		return result;
	}

	[Fact]
	public void PoseCheck() {
		Game.Played(1);
		// Whether a pose passes depends on the shape: a goal of (0,0,90) passes at (90,90,180) but
		// fails at (0,0,180), so the comparison is not a plain Euler match.
		Assert.Equal("clear", Checked("Object00", new Vector3(0, 0, 90), new Vector3(90, 90, 180)));
		Assert.Equal("over", Checked("Object00", new Vector3(0, 0, 90), new Vector3(0, 0, 180)));
		Assert.Equal("clear", Checked("Object01", new Vector3(0, 90, 0), new Vector3(180, 90, 270)));
		Assert.Equal("over", Checked("Object01", new Vector3(0, 90, 0), new Vector3(0, 90, 270)));
		Assert.Equal("clear", Checked("Object02", new Vector3(0, 0, 180), new Vector3(0, 180, 270)));
		Assert.Equal("over", Checked("Object02", new Vector3(0, 0, 180), new Vector3(0, 180, 0)));
		Assert.Equal("clear", Checked("Object03", new Vector3(90, 180, 0), new Vector3(90, 180, 0)));
		Assert.Equal("over", Checked("Object03", new Vector3(90, 180, 0), new Vector3(270, 0, 180)));
	}

	[Fact]
	public void GoalsDrawn() {
		Game.Played(1);
		CheckClear check = Game.Get<CheckClear>();
		foreach (string shape in new[] { "Object01", "Object03" }) {
			Game.Main.SendMessage("SetRotateTarget", new GameObject(shape + "(Clone)"));
			// Thirty draws per shape: the first goal is never zero, and each goal lies more than
			// 10 Euler units from the one before it.
			for (int n = 0; n < 30; n++) {
				check.Reset();
				Assert.NotEqual(Vector3.zero, check.ClearRotation[0]);
				for (int j = 1; j < check.ClearRotation.Length; j++)
					Assert.True(Vector3.Distance(check.ClearRotation[j], check.ClearRotation[j - 1]) > 10);
			}
		}
		// With the tutorial preference at 0, Reset gives the fixed goal (270,270,0) instead of a
		// random one.
		PlayerPrefs.SetInt("RotateTutorial", 0);
		check.Reset();
		Assert.Equal(new Vector3(270, 270, 0), check.ClearRotation[0]);
	}

	[Fact]
	public void ScoreFromFlightTime() {
		Game.Start();
		ScoreManager score = Game.Get<ScoreManager>();
		// Longer flights score less: 11 seconds gives 5, 13 gives 4, and 25 or more gives the
		// floor of 1.
		foreach (var (seconds, expected) in new[] { (11f, 5), (13f, 4), (17f, 3), (21f, 2), (25f, 1), (30f, 1) }) {
			score.StartStage();
			Host.Frame(seconds);
			score.EndStage();
			Assert.Equal(expected, score.GetScore());
		}
		// The bar's parent is scaled by 2 before KeepScore runs, so the expected local x of the
		// bar is checked under that scale.
		score.Bar.transform.parent.localScale = new Vector3(2, 2, 2);
		score.StartCoroutine(score.KeepScore());
		Player.Wait(30);
		Assert.InRange(score.Bar.transform.localPosition.x, -2.7f, -2.6f);
	}

	[Fact]
	public void ClearEffectOnlyBeatsTheBest() {
		Game.Played(1, ("scoreInStage0", 3));
		GameObject[] walls = Game.Get<MapManager>().GetWalls();
		StageClearEffect effect = Game.Get<StageClearEffect>();
		effect.StartCoroutine(effect.StartEffect(3, walls));
		Player.Wait(4);
		Assert.DoesNotContain("sound: score", Host.Output);
		// The stored best is 3, so only a score above it plays the score sound. A score of 4 plays
		// it four times and shows the first child of the fourth wall.
		effect.StartCoroutine(effect.StartEffect(4, walls));
		Player.Wait(4);
		Assert.Equal(4, Host.Output.Count(line => line == "sound: score"));
		Assert.True(walls[3].transform.GetChild(0).renderer.enabled);
	}

	[Fact]
	public void Effects() {
		Game.Start();
		GameObject prefab = Game.Get<StageClearEffect>().effectPrefab;
		GameObject effect = Object.Instantiate(prefab, new Vector3(0, 0, 100), Quaternion.identity) as GameObject;
		Probe probe = effect.AddComponent<Probe>();
		// The effect is drawn 5 units toward the camera, but its transform still reads (0,0,100),
		// so the offset holds only while rendering.
		Host.Frame(Player.FrameTime);
		Vector3 toCamera = Vector3.Normalize(Game.Main.transform.position - new Vector3(0, 0, 100));
		Assert.True(Vector3.Distance(new Vector3(0, 0, 100) + toCamera * 5, probe.drawnAt) < 0.001f);
		Assert.Equal(new Vector3(0, 0, 100), effect.transform.position);

		// The instance's mesh gets new UVs while the prefab's mesh keeps (1,1).
		Assert.Equal(new Vector2(0.25f, -0.25f), effect.GetComponent<MeshFilter>().mesh.uv[3]);
		Assert.Equal(new Vector2(1, 1), prefab.GetComponent<MeshFilter>().mesh.uv[3]);

		Vector3 from = new Vector3(10, 0, 0);
		// The rotation returned points forward from the given position toward the camera.
		Quaternion look = effect.GetComponent<EF_LookAtCameraoffset>().LookAtCam(from);
		Assert.True(Vector3.Distance((Game.Main.transform.position - from).normalized, look * Vector3.forward) < 0.001f);
	}
}
