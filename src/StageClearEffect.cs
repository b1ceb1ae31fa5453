/*
 * Drives the star and wall effects shown for stage results and for unlocking the next stage. It
 * also fades the runway, wall and flame materials by how far this object is from the current
 * stage's runway. OnStart must run first: it looks up runway1 to runway47, gives each one its own
 * flame material copy, and caches the components and shaders the other methods use. StartEffect
 * replays a new best score as shooting stars, bursts and lit walls; LightingNextStage pulses the
 * next stage's walls until the saved nextStage changes; ShowNextStage makes that runway visible
 * and collidable. The endless Change coroutines all read GetAlpha, which is computed at most once
 * per frame.
 */
using UnityEngine;
using System.Collections;

public class StageClearEffect : MonoBehaviour {
    /// <summary>
    /// Stage count; runways are named runway1 to runway47, so 0-based stage n is runway n + 1.
    /// </summary>
    private const int maxStage = 47;

    public GameObject effectPrefab;
    public GameObject scoreEffectPrefab;
    public GameObject shootingStarPrefab;

    public GameObject[] scores;
    public Material wallLighting;

    public Material wallDefault;
    public Material wallForStartStage;
    public Material runwayFlameMaterial;
    public GameObject flame;
    public Material flameMaterial;

    private readonly float cameraEffectRatio = 0.08f;

    /// <summary>
    /// Indexed by 0-based stage number, as GetAlpha does with MapManager.GetStage().
    /// </summary>
    private GameObject[] runways = new GameObject[maxStage];
    private GameObject[] walls;
    private Material[] runwayFlameMaterials = new Material[maxStage];
    /// <summary>
    /// Start points as fractions of screen width and height, one for each of up to five score
    /// points, from left to right.
    /// </summary>
    private readonly Vector2[] shootingStarStartPositions = new Vector2[] { new Vector2(0.34f, 0.9f),
                                                                            new Vector2(0.42f, 0.9f),
                                                                            new Vector2(0.50f, 0.9f),
                                                                            new Vector2(0.58f, 0.9f),
                                                                            new Vector2(0.66f, 0.9f)
                                                                          };
    public GameObject ToBeContinued;
    private MapManager mapManager;
    private GUIManager guiManager;

    /// <summary>
    /// Time.time of the last GetAlpha computation, and its cached result.
    /// </summary>
    private float alphaTime;
    private float alpha;

    private Shader diffuse;
    private Shader transparentDiffuse;

    // Use this for initialization
    public void OnStart () {
        //脱出地点を表示
        if (PlayerPrefs.GetInt("nextStage") >= maxStage) {
            // Once every stage is passed, the closing object is placed at its prefab pose.
            Instantiate(ToBeContinued, ToBeContinued.transform.position, ToBeContinued.transform.rotation);
        }

        //star effectを配列に格納
        for (int i = 0; i < maxStage; i++) {
            // A separate copy for each runway lets ChangeOtherRunwayMaterial give each runway its
            // own alpha. A missing runway object would leave a null entry, and the Find calls
            // below would then throw.
            runwayFlameMaterials[i] = new Material(runwayFlameMaterial);
            runways[i] = GameObject.Find("runway" + (i + 1));
        }

        mapManager = GetComponent<MapManager>();
        guiManager = GetComponent<GUIManager>();

        diffuse = Shader.Find("Unlit/Texture");
        transparentDiffuse = Shader.Find("Unlit/Transparent (Alpha)");

        // Starts with the opaque shader; from then on ChangeFlameMaterial switches the shader.
        flameMaterial.shader = diffuse;
        for (int i = 0; i < maxStage; i++) {
            runways[i].transform.Find("CubeWireMergeA").renderer.material = runwayFlameMaterials[i];
            runways[i].transform.Find("CubeWireMergeB").renderer.material = runwayFlameMaterials[i];
            runwayFlameMaterials[i].SetFloat("_Alpha", 1.0f);
        }

        wallForStartStage.SetFloat("_Alpha", 0.7f);
    }
	
    public IEnumerator StartEffect(int score, GameObject[] walls) {
        yield return new WaitForSeconds(0.6f);

        // Plays only when the score is above the saved score for this stage; this method reads
        // that value but never writes it.
        if (score > PlayerPrefs.GetInt("scoreInStage" + GetComponent<MapManager>().GetStage())) {
            // Each point takes 0.8 s. Star and score-effect indices count down while walls count
            // up: for a score of 3, points 2, 1, 0 fly to walls 0, 1, 2. walls needs at least
            // score entries, and score can be at most 5, the number of star start points.
            for (int i = 0; i < score; i++) {
                PlayOneShotScore(score - i - 1);
                PlayOneShotShootingStar(score - i - 1, walls[i].transform.position);
                yield return new WaitForSeconds(0.2f);

                PlayOneShot(walls[i].transform.position);
                yield return new WaitForSeconds(0.1f);

                GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayScore();
                for (int j = 0; j < walls[i].transform.childCount; j++) {
                    walls[i].transform.GetChild(j).renderer.material = wallForStartStage;
                    walls[i].transform.GetChild(j).renderer.enabled = true;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }

        //GUIを有効にする
        guiManager.ResetShowButtonTime();
    }

    public IEnumerator LightingNextStage() {
        if (PlayerPrefs.GetInt("nextStage") < maxStage) {
            //starをエフェクト表示
            int nextStage = PlayerPrefs.GetInt("nextStage");
            float time = Time.time;

            // Wall1 to Wall5 under the runway named after nextStage + 1.
            GameObject[] walls = new GameObject[5];
            for (int i = 0; i < 5; i++) {
                walls[i] = GameObject.Find("runway" + (PlayerPrefs.GetInt("nextStage") + 1)).transform.FindChild("Wall" + (i+1)).gameObject;
            }

            foreach (GameObject wall in walls) {
              for (int i = 0; i < wall.transform.childCount; i++) {
                wall.transform.GetChild(i).renderer.enabled = true;
                //Wallを光らせる
                wall.transform.GetChild(i).renderer.material = wallLighting;
              }
            }

            // Loops until the saved nextStage value changes.
            while (nextStage == PlayerPrefs.GetInt("nextStage")) {
                // (cos + 1) / 2 swings between 0 and 1; it is then scaled by the distance alpha
                // and halved, so the walls peak at half of GetAlpha.
                wallLighting.SetFloat("_Alpha", (Mathf.Cos(5.729578f * (Time.time - time)) + 1) / 2 * GetAlpha() * 0.5f);
                yield return null;
            }

            foreach (GameObject wall in walls) {
              for (int i = 0; i < wall.transform.childCount; i++) {
                wall.transform.GetChild(i).renderer.material = wallForStartStage;
                wall.transform.GetChild(i).renderer.enabled = false;
              }
            }

            // Shows again as many walls as the saved score of the stage just lit; a saved 3 shows
            // Wall1 to Wall3. With no saved score, PlayerPrefs.GetInt returns 0 and all walls stay
            // hidden.
            for (int i = 0; i < PlayerPrefs.GetInt("scoreInStage" + nextStage); i++) {
                for (int j = 0; j < walls[i].transform.childCount; j++) {
                    walls[i].transform.GetChild(j).renderer.enabled = true;
                }
            }
        }

        yield return null;
    }

    public IEnumerator ShowNextStage() {
        GameObject.Find("SoundManager").GetComponent<SoundManager>().PlayStageAppear();

        GameObject runway = GameObject.Find("runway" + (PlayerPrefs.GetInt("nextStage") + 1));
        // When nextStage equals maxStage, the runway lookup goes unused and the closing object
        // appears instead.
        if (PlayerPrefs.GetInt("nextStage") == maxStage) {
            Instantiate(ToBeContinued, ToBeContinued.transform.position, ToBeContinued.transform.rotation);
        } else {
            for (int i = 0; i < runway.transform.childCount; i++) {
                // Wireframe children become visible, and goal boxes and each wall's four sides get
                // colliders, so the runway becomes solid.
                if (runway.transform.GetChild(i).gameObject.name == "CubeWireMergeA"
                    || runway.transform.GetChild(i).gameObject.name == "CubeWireMergeB") {
                    runway.transform.GetChild(i).gameObject.renderer.enabled = true;
                } else if (runway.transform.GetChild(i).gameObject.name.Contains("GoalTargetBox")) {
                    runway.transform.GetChild(i).gameObject.collider.enabled = true;
                } else if (runway.transform.GetChild(i).gameObject.name.Contains("Wall")) {
                    runway.transform.GetChild(i).FindChild("Leftwall").collider.enabled = true;
                    runway.transform.GetChild(i).FindChild("Rightwall").collider.enabled = true;
                    runway.transform.GetChild(i).FindChild("Underwall").collider.enabled = true;
                    runway.transform.GetChild(i).FindChild("Upperwall").collider.enabled = true;
                }
            }
        }

        yield return null;
    }

    private float GetAlpha() {
        // Time.time doesn't change within a frame, so every caller in the same frame shares one
        // computation.
        if (alphaTime != Time.time) {
            alphaTime = Time.time;
            // The cube of the distance to the current runway divided by the home distance: 1 at
            // the home position, 0.125 at half that distance, and over 1 when farther away.
            alpha = Mathf.Pow(Vector3.Distance(transform.position, runways[mapManager.GetStage()].transform.position) / Vector3.Distance(GetComponent<CameraManager>().GetHomePosition(), runways[mapManager.GetStage()].transform.position), 3);
        }
        return alpha;
    }

  public IEnumerator ChangeWallMaterial() {
    while (true) {
      // Skipped while the map is shown; 0.7 matches the value set in OnStart and is reached at the
      // home distance.
      if (!guiManager.IsMap())
        wallForStartStage.SetFloat("_Alpha", GetAlpha() * 0.7f);

      yield return null;
    }
  }
	
    public IEnumerator ChangeOtherRunwayMaterial() {
        while (true) { 
            if (!guiManager.IsMap()) {
                for (int i = 0; i < maxStage; i++) {
                    float alpha;
                    // The current stage's runway gets 0.5 more, capped at 1: with GetAlpha 0.3 it
                    // gets 0.8 and the others 0.3; with 0.7 it gets 1.
                    if (i == mapManager.GetStage())
                        alpha = Mathf.Min(GetAlpha() + 0.5f, 1f);
                    else 
                        alpha = GetAlpha();

                    runwayFlameMaterials[i].SetFloat("_Alpha", alpha);
                }
            }
            yield return null;
        }
	}

    public IEnumerator ChangeFlameMaterial() {
        while (true) {
            if (!guiManager.IsMap()) {
                // Opaque shader above 0.85 and transparent at or below it; the shader is assigned
                // only when it needs to change, not every frame.
                if (GetAlpha() > 0.85f && flameMaterial.shader != diffuse) {//descending
                    flameMaterial.shader = diffuse;
                } else if(GetAlpha() <= 0.85f && flameMaterial.shader != transparentDiffuse){//descending
                    flameMaterial.shader = transparentDiffuse;
                }

                // Only the transparent shader gets an alpha update.
                if (flameMaterial.shader == transparentDiffuse) {
                    flameMaterial.SetFloat("_Alpha", GetAlpha());
                }
            }
            yield return null;
        }
    }

    private void PlayOneShot(Vector3 position) {
        // The burst is destroyed after 2 seconds.
        Destroy(Instantiate(effectPrefab, GetEffectPosition(position), Quaternion.identity), 2);
    }

    private void PlayOneShotScore(int i) {
        Destroy(Instantiate(scoreEffectPrefab, scores[i].transform.position, Quaternion.identity), 2);
    }

    private void PlayOneShotShootingStar(int i, Vector3 position) {
        // The start point is a screen-fraction point 70 units in front of the main camera.
        GameObject star = Instantiate(shootingStarPrefab, Camera.main.ScreenToWorldPoint(new Vector3(shootingStarStartPositions[i].x * Screen.width, shootingStarStartPositions[i].y * Screen.height, 70)), Quaternion.identity) as GameObject;
        iTween.MoveTo(
            star,
            iTween.Hash("x", GetEffectPosition(position).x, "y", GetEffectPosition(position).y, "z", GetEffectPosition(position).z,
            "space", "world",
            "time", .5f
            )
        );

        // Destroyed at 0.5 s, the same time the tween takes, so the star disappears as it arrives.
        Destroy(star, 0.5f);
    }

    private Vector3 GetEffectPosition(Vector3 position) {
        // 8% of the way from this object to the target; from (0, 0, 0) towards (0, 0, 100) this
        // gives (0, 0, 8), so effects appear close to this object.
        return new Vector3(Mathf.Lerp(transform.position.x, position.x, cameraEffectRatio),
                           Mathf.Lerp(transform.position.y, position.y, cameraEffectRatio),
                           Mathf.Lerp(transform.position.z, position.z, cameraEffectRatio));
    }
}

internal delegate bool Comp(float f1, float f2);

internal delegate float Partial(Vector3 position);
