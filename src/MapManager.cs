/*
 * Lays out the 47 runways and answers questions about the chosen one. CreateMap copies the prefab
 * into a grid of four per floor and names the copies runway1 to runway47. It turns off the guides
 * and colliders of locked stages. Every later lookup finds the current runway by that name, so
 * CreateMap has to run first. stage is 0-based, while the names count from 1.
 */
using UnityEngine;
using System.Collections;

public class MapManager : MonoBehaviour {
	public GameObject runwayPrefab;
	public GameObject[] goalPrefabs;

	private int stage;
	private int targetIndex;

	private readonly int maxStage = 47;
	private readonly float floorHeight = 300.0f;
	private readonly float runwaySpacing = 30.0f;
	private readonly Vector3 startOffset = new Vector3(0, 1.5f, -40);
	private readonly Vector3 endOffset = new Vector3(0, 1.5f, 260);
	private readonly string[] wallNames = {"Leftwall", "Rightwall", "Underwall", "Upperwall"};

	#region PublicMethod
	public void CreateMap() {
		for(int i = 0; i < maxStage; i++) {
			// Column i % 4 gives x = -45, -15, 15 or 45, and floor i / 4 gives the height; for
			// example, i = 6 lands at (15, 300, 0).
			Vector3 position = new Vector3((i % 4 - 1.5f) * runwaySpacing, floorHeight * (i / 4), 0);
			GameObject runway = Instantiate(runwayPrefab, position, Quaternion.identity) as GameObject;
			runway.name = "runway" + (i + 1);

			// With no saved nextStage, GetInt gives 0, so only runway1 is open.
			bool locked = i > PlayerPrefs.GetInt("nextStage");
			runway.transform.Find("CubeWireMergeA").renderer.enabled = !locked;
			runway.transform.Find("CubeWireMergeB").renderer.enabled = !locked;
			for(int j = 0; j < 5; j++) {
				runway.transform.Find("GoalTargetBox" + (j + 1)).collider.enabled = !locked;
				Transform wall = runway.transform.Find("Wall" + (j + 1));
				foreach(string wallName in wallNames) {
					wall.Find(wallName).collider.enabled = !locked;
					// Gate j's walls show only when j is below the stage's saved score; a score of
					// 3 shows Wall1 to Wall3. The key uses the 0-based i.
					wall.Find(wallName).renderer.enabled = !locked && j < PlayerPrefs.GetInt("scoreInStage" + i);
				}
			}
		}
	}

	public void SetStage(int stage) {
		this.stage = stage;
	}

	public int GetStage() {
		return stage;
	}

	public GameObject GetGoalPrefab() {
		// The choice wraps around the array: with four prefabs, stage 5 gets the second one.
		return goalPrefabs[stage % goalPrefabs.Length];
	}

	public int GetTargetIndex() {
		return targetIndex;
	}

	public void IncrementTargetIndex() {
		targetIndex++;
	}

	public void Reset() {
		targetIndex = 0;
	}

	public Quaternion StartRotation() {
		return Runway().rotation;
	}

	public Vector3 StartPosition() {
		// The offset is turned by the runway's rotation; runway1 at (-45, 0, 0) with no rotation
		// starts at (-45, 1.5, -40).
		return Runway().position + StartRotation() * startOffset;
	}

	public Quaternion StartCameraRotation() {
		return StartRotation();
	}

	public Vector3 EndPosition() {
		return Runway().position + StartRotation() * endOffset;
	}

	public GameObject[] GetWalls() {
		GameObject[] walls = new GameObject[5];
		for(int i = 0; i < 5; i++)
			walls[i] = Runway().Find("Wall" + (i + 1)).gameObject;
		return walls;
	}
	#endregion

	private Transform Runway() {
		// GameObject.Find only sees active objects, so the current runway must be active.
		return GameObject.Find("runway" + (stage + 1)).transform;
	}
}
