/*
 * Rates a stage from 5 down to 1 by how long it took to clear, and animates that rating as a bar
 * sweeping left across five score markers. StartStage and EndStage record Time.time, and GetScore
 * compares the difference with the ScoreTimes thresholds. KeepScore fades the shared ScoreMaterial
 * in and moves Bar left each frame, shrinking each marker the bar passes over. Its per-segment
 * speeds come from ScoreTimes, so the bar crosses from one marker to the next in the time between
 * two thresholds. ResetIE fades the material out and then puts the markers and the bar back at
 * their starting x.
 */
using UnityEngine;
using System.Collections;


public class ScoreManager : MonoBehaviour {
    /// <summary>
    /// Indexed in step with ScoreInitialX, so it can hold at most five markers.
    /// </summary>
    public GameObject[] Scores;
    public GameObject Bar;
    /// <summary>
    /// Thresholds in seconds, checked in order by GetScore; KeepScore also uses the differences
    /// between neighbouring entries as the bar's travel times.
    /// </summary>
    public float[] ScoreTimes;

    public Material ScoreMaterial;


    private float startTime;
    private float endTime;

    /// <summary>
    /// Marker centres in the parent's local x: -2, -1, 0, 1, 2.
    /// </summary>
    private float[] ScoreInitialX = new float[] { -0.2f * 10, -0.1f * 10, 0, 0.1f * 10, 0.2f * 10};
    /// <summary>
    /// Half a marker's width; a marker shrinks only while the bar is within this distance of its
    /// centre.
    /// </summary>
    private readonly float scoreWidth = 0.25f;
    private readonly float barStartX = 0.26f * 10;


    private void Awake() {
        {//初期化
            // Subtracts the current alpha, so the markers start fully transparent.
            ScoreMaterial.color += new Color(0, 0, 0, -ScoreMaterial.color.a);
        }
    }

    public void Reset() {//すごく初期化したとき
        StartCoroutine("ResetIE");
    }

    public IEnumerator ResetIE() {
        // Waits for the fade-out to finish, so the markers aren't moved while they are still
        // visible.
        yield return StartCoroutine("Conceal");

        for (int i = 0; i < Scores.Length; i++) {
            // World x is the local offset times the parent's x scale; setting x scale back to 1
            // undoes the shrinking done by KeepScore.
            Scores[i].transform.position = new Vector3(ScoreInitialX[i] * Scores[i].transform.parent.localScale.x
                                                                  , Scores[i].transform.position.y
                                                                  , Scores[i].transform.position.z);
            Scores[i].transform.localScale = new Vector3(1                            , Scores[i].transform.localScale.y
                                                                  , Scores[i].transform.localScale.z);
        }
        Bar.transform.position = new Vector3(barStartX * Bar.transform.parent.localScale.x                      , Bar.transform.position.y
                                                                                            , Bar.transform.position.z);
    }

    public void StartStage() {
        startTime = Time.time;
    }

    public void EndStage() {
        endTime = Time.time;
    }

    public int GetScore() {
        for(int i = 0; i < ScoreTimes.Length; i++) {
            // Returns 5 - i for the first threshold that the elapsed time is under, and 1 if it is
            // under none. For example, with 12 seconds elapsed and ScoreTimes starting 10, 15, the
            // first check fails and the second returns 4.
            if(endTime - startTime < ScoreTimes[i]) {
                return 5 - i;
            }
        }
        return 1;
    }

    //フェードイン
    private IEnumerator Show() {
        // Alpha rises by Time.deltaTime each frame, so the fade takes about one second.
        while(ScoreMaterial.color.a < 1) {
            ScoreMaterial.color += new Color(0, 0, 0, Time.deltaTime);
            yield return null;
        }

        // Removes the overshoot, so alpha ends at exactly 1.
        ScoreMaterial.color += new Color(0, 0, 0, 1 - ScoreMaterial.color.a);
    }

    //フェードアウト
    private IEnumerator Conceal() {
        while (ScoreMaterial.color.a > 0) {
            ScoreMaterial.color -= new Color(0, 0, 0, Time.deltaTime);
            yield return null;
        }

        // Removes any overshoot below zero, so alpha ends at exactly 0.
        ScoreMaterial.color += new Color(0, 0, 0, - ScoreMaterial.color.a);
    }

    private float ratio(float centerX) {
        // Maps the bar's x within a marker's span to 0..1: 0 at centre - scoreWidth and 1 at
        // centre + scoreWidth. For centre 1 and bar 1.125, (1.125 - 1 + 0.25) / 0.5 = 0.75.
        return (Bar.transform.localPosition.x - centerX + scoreWidth) / (2 * scoreWidth);
    }

    public IEnumerator KeepScore() {
        // Started without waiting, so the fade-in runs alongside the sweep.
        StartCoroutine("Show");

        // Runs until the bar passes -barStartX, which is -2.6 in the parent's local x.
        while (Bar.transform.localPosition.x > -barStartX) {
            {
                // Because of the break, only one segment moves the bar each frame: the lowest
                // index whose marker's left edge the bar has already passed.
                for (int i = 0; i < Scores.Length; i++) {
                    if (i == Scores.Length - 1) {//最後のときは画面外を目指す
                        // From its start at 2.6, the bar first covers 0.85 units (2.6 - 2 + 0.25)
                        // to reach the last marker's left edge, taking ScoreTimes[Length - 5]
                        // seconds.
                        if (Bar.transform.localPosition.x < barStartX + 0.1f) {
                            Bar.transform.localPosition -= new Vector3((barStartX - ScoreInitialX[ScoreInitialX.Length - 1] + scoreWidth)
                                                                        * Time.deltaTime / ScoreTimes[ScoreTimes.Length - 1 - i]
                                                                        , 0
                                                                        , 0);
                        }
                    } else if (Bar.transform.localPosition.x < ScoreInitialX[i + 1] - scoreWidth){
                        // Between markers the bar travels 1 unit in the gap between two
                        // neighbouring thresholds; for i = 3 that gap is ScoreTimes[Length - 4] -
                        // ScoreTimes[Length - 5] seconds.
                        Bar.transform.localPosition -= new Vector3((ScoreInitialX[i + 1] - ScoreInitialX[i])
                                                                    * Time.deltaTime / (ScoreTimes[ScoreTimes.Length - 1 - i] - ScoreTimes[ScoreTimes.Length - 2 - i])
                                                                    , 0
                                                                    , 0);
                        break;
                    }
                }
            }

            {
                for (int i = 0; i < Scores.Length; i++) {
                    // A marker changes only while the bar is strictly inside its span.
                    if (ScoreInitialX[i] - scoreWidth < Bar.transform.localPosition.x) {
                        if (Bar.transform.localPosition.x < ScoreInitialX[i] + scoreWidth) {
                            // Keeps the marker's left edge fixed at centre - scoreWidth while its
                            // width shrinks to ratio; at ratio 0.5 it sits at centre - 0.125 with
                            // an x scale of 0.5.
                            Scores[i].transform.localPosition = new Vector3((ratio(ScoreInitialX[i]) - 1) * scoreWidth + ScoreInitialX[i]
                                                                            , Scores[i].transform.localPosition.y
                                                                            , Scores[i].transform.localPosition.z);
                            Scores[i].transform.localScale = new Vector3(ratio(ScoreInitialX[i]),Scores[i].transform.localScale.y
                                                                            , Scores[i].transform.localScale.z);
                        }
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Seconds since the last StartStage call.
    /// </summary>
    private float GetPassedTime() {
        return Time.time - startTime;
    }
}
