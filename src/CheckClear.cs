/*
 * Keeps an ordered list of goal orientations for a rotatable object and judges whether the
 * object's current rotation matches the current goal. Reset fills ClearRotation with random goals.
 * For the three listed names it draws them from that name's group table, and for any other name
 * from 90-degree steps on x and y. SetRotateTarget must be called before Reset or Check, because
 * both read the target's name. Check compares within ClearEase degrees. On success it advances
 * targetIndex and fires OnTargetClear; on failure it starts the OnGameOver coroutine. Start caches
 * the MapManager on the same object, whose StartRotation is applied to table entries before
 * comparing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class CheckClear : MonoBehaviour
{
    /// <summary>
    /// Tolerance in degrees for every Quaternion.Angle comparison; an angle must be strictly below
    /// it to count as a match.
    /// </summary>
    public float ClearEase = 10f;

    /// <summary>
    /// The game-over handler returns an IEnumerator so that Check can run it through
    /// StartCoroutine.
    /// </summary>
    public delegate IEnumerator IEAction();
    public Action OnTargetClear;
    public IEAction OnGameOver;

    /// <summary>
    /// Goal Euler angles in play order. The array's length, set from outside, fixes how many goals
    /// a stage has, and Reset overwrites every entry.
    /// </summary>
    public Vector3[] ClearRotation;
    GameObject rotateTarget;

    /// <summary>
    /// Position of the current goal in ClearRotation; it equals ClearRotation.Length once every
    /// goal has been passed.
    /// </summary>
    private int targetIndex = 0;

    private MapManager mapManager;

    /// <summary>
    /// Target names are matched against this array after "(Clone)" is stripped, and a matched entry
    /// keys SimpleClearRotations.
    /// </summary>
    private string[] simpleCubeNames = new string[]{
        "Object00",
        "Object01",
        "Object02",
    };

    /// <summary>
    /// Per listed name, groups of Euler angles. NearEnoughToClear treats entries of one group as
    /// the same goal, and Reset picks a goal as the first entry of a random group.
    /// </summary>
    private Dictionary<string, List<List<Vector3>>> SimpleClearRotations = new Dictionary<string, List<List<Vector3>>>()
    {
        {
            "Object00", new List<List<Vector3>>()
            {new List<Vector3>(){
                new Vector3(0,0,0),
                new Vector3(0,90,0),
                new Vector3(0,180,0),
                new Vector3(0,270,0),
                new Vector3(180,0,180),
                new Vector3(180,90,180),
                new Vector3(180,180,180),
                new Vector3(180,270,180),
            },new List<Vector3>(){
                new Vector3(0,0,90),
                new Vector3(0,180,270),
                new Vector3(90,0,90),
                new Vector3(90,90,180),
                new Vector3(90,180,270),
                new Vector3(90,270,0),
                new Vector3(180,0,90),
                new Vector3(180,180,270),
                new Vector3(270,0,90),
                new Vector3(270,90,0),
                new Vector3(270,180,270),
                new Vector3(270,270,180),
            },new List<Vector3>(){
                new Vector3(0,0,180),
                new Vector3(0,90,180),
                new Vector3(0,180,180),
                new Vector3(0,270,180),
                new Vector3(180,0,0),
                new Vector3(180,90,0),
                new Vector3(180,180,0),
                new Vector3(180,270,0),
            },new List<Vector3>(){
                new Vector3(0,0,270),
                new Vector3(0,180,90),
                new Vector3(90,0,270),
                new Vector3(90,90,0),
                new Vector3(90,180,90),
                new Vector3(90,270,180),
                new Vector3(180,0,270),
                new Vector3(180,180,90),
                new Vector3(270,0,270),
                new Vector3(270,90,180),
                new Vector3(270,180,90),
                new Vector3(270,270,0),
            },new List<Vector3>{
                new Vector3(0,90,90),
                new Vector3(0,270,270),
                new Vector3(90,0,0),
                new Vector3(90,90,90),
                new Vector3(90,180,180),
                new Vector3(90,270,270),
                new Vector3(180,90,90),
                new Vector3(180,270,270),
                new Vector3(270,0,180),
                new Vector3(270,90,90),
                new Vector3(270,180,0),
                new Vector3(270,270,270),
            },new List<Vector3>{
                new Vector3(0,90,270),
                new Vector3(0,270,90),
                new Vector3(90,0,180),
                new Vector3(90,90,270),
                new Vector3(90,180,0),
                new Vector3(90,270,90),
                new Vector3(180,90,270),
                new Vector3(180,270,90),
                new Vector3(270,0,0),
                new Vector3(270,90,270),
                new Vector3(270,180,180),
                new Vector3(270,270,90),
            }}
        },{
            "Object01", new List<List<Vector3>>()
            {new List<Vector3>(){
                new Vector3(0,0,0),
                new Vector3(0,180,90),
                new Vector3(180,0,270),
                new Vector3(180,180,180),
            },new List<Vector3>(){
                new Vector3(0,0,90),
                new Vector3(0,180,0),
                new Vector3(180,0,180),
                new Vector3(180,180,270),
            },new List<Vector3>(){
                new Vector3(0,0,180),
                new Vector3(0,180,270),
                new Vector3(180,0,90),
                new Vector3(180,180,0),
            },new List<Vector3>(){
                new Vector3(0,0,270),
                new Vector3(0,180,180),
                new Vector3(180,0,0),
                new Vector3(180,180,90),
            },new List<Vector3>(){
                new Vector3(0,90,0),
                new Vector3(0,90,90),
                new Vector3(0,270,0),
                new Vector3(0,270,90),
                new Vector3(180,90,180),
                new Vector3(180,90,270),
                new Vector3(180,270,180),
                new Vector3(180,270,270),
            },new List<Vector3>(){
                new Vector3(0,90,180),
                new Vector3(0,90,270),
                new Vector3(0,270,180),
                new Vector3(0,270,270),
                new Vector3(180,90,0),
                new Vector3(180,90,90),
                new Vector3(180,270,0),
                new Vector3(180,270,90),
            },new List<Vector3>(){
                new Vector3(90,0,0),
                new Vector3(90,0,270),
                new Vector3(90,90,0),
                new Vector3(90,90,90),
                new Vector3(90,180,90),
                new Vector3(90,180,180),
                new Vector3(90,270,180),
                new Vector3(90,270,270),
                new Vector3(270,0,0),
                new Vector3(270,0,270),
                new Vector3(270,90,180),
                new Vector3(270,90,270),
                new Vector3(270,180,90),
                new Vector3(270,180,180),
                new Vector3(270,270,0),
                new Vector3(270,270,90)
            },new List<Vector3>(){
                new Vector3(90,0,90),
                new Vector3(90,0,180),
                new Vector3(90,90,180),
                new Vector3(90,90,270),
                new Vector3(90,180,0),
                new Vector3(90,180,270),
                new Vector3(90,270,0),
                new Vector3(90,270,90),
                new Vector3(270,0,90),
                new Vector3(270,0,180),
                new Vector3(270,90,0),
                new Vector3(270,90,90),
                new Vector3(270,180,0),
                new Vector3(270,180,270),
                new Vector3(270,270,180),
                new Vector3(270,270,270),
            }}
        }
        ,{
            "Object02",new List<List<Vector3>>()
            {new List<Vector3>(){
                new Vector3(0,0,0),
                new Vector3(0,180,90),
                new Vector3(180,0,270),
                new Vector3(180,180,180),
                new Vector3(180,270,270),
                new Vector3(270,270,0),
                new Vector3(270,270,90),
                new Vector3(0,90,0),
                new Vector3(0,90,90),
                new Vector3(180,270,180),
                new Vector3(270,0,0),
                new Vector3(270,0,270),
                new Vector3(270,90,180),
                new Vector3(270,90,270),
                new Vector3(270,180,90),
                new Vector3(270,180,180),
            },new List<Vector3>(){
                new Vector3(0,0,90),
                new Vector3(0,180,0),
                new Vector3(0,270,0),
                new Vector3(0,270,90),
                new Vector3(180,0,180),
                new Vector3(180,90,180),
                new Vector3(180,90,270),
                new Vector3(180,180,270),
                new Vector3(270,0,90),
                new Vector3(270,0,180),
                new Vector3(270,90,0),
                new Vector3(270,90,90),
                new Vector3(270,180,0),
                new Vector3(270,180,270),
                new Vector3(270,270,180),
                new Vector3(270,270,270),
            },new List<Vector3>(){
                new Vector3(0,0,180),
                new Vector3(0,180,270),
                new Vector3(0,270,180),
                new Vector3(0,270,270),
                new Vector3(90,0,90),
                new Vector3(90,0,180),
                new Vector3(90,90,180),
                new Vector3(90,90,270),
                new Vector3(90,180,0),
                new Vector3(90,180,270),
                new Vector3(90,270,0),
                new Vector3(90,270,90),
                new Vector3(180,0,90),
                new Vector3(180,90,0),
                new Vector3(180,90,90),
                new Vector3(180,180,0),
            },new List<Vector3>(){
                new Vector3(0,0,270),
                new Vector3(0,90,180),
                new Vector3(0,90,270),
                new Vector3(0,180,180),
                new Vector3(90,0,0),
                new Vector3(90,0,270),
                new Vector3(90,90,0),
                new Vector3(90,90,90),
                new Vector3(90,180,90),
                new Vector3(90,180,180),
                new Vector3(90,270,180),
                new Vector3(90,270,270),
                new Vector3(180,0,0),
                new Vector3(180,180,90),
                new Vector3(180,270,0),
                new Vector3(180,270,90),
            }}
        }
    };

    // Use this for initialization
    void Start()
    {
        // The MapManager must sit on the same GameObject, since NearEnoughToClear calls its
        // StartRotation for table-based targets.
        mapManager = GetComponent<MapManager>();
    }

    public void SetRotateTarget(GameObject target)
    {
        rotateTarget = target;
    }

    public void Check()
    {
        // Both OnTargetClear and OnGameOver must be assigned before Check runs, because each is
        // invoked without a null test.
        if (NearEnoughToClear())
        {
            // Advanced before the callback, so the handler already sees the next goal, and sees
            // IsStageClear as true after the last one.
            targetIndex++;
            OnTargetClear();
        }
        else
        {
            StartCoroutine(OnGameOver());
        }
    }

    public bool IsStageClear()
    {
        // With an empty ClearRotation this is true from the start.
        return (ClearRotation.Length == targetIndex);
    }

    public Vector3 GetClearRotation()
    {
        if (IsStageClear())
        {
            // Past the last goal, this returns the zero rotation instead of indexing beyond the
            // array's end.
            return Vector3.zero;
        }
        return ClearRotation[targetIndex];
    }

    public void Reset()
    {
        targetIndex = 0;
        // Instantiated copies carry a "(Clone)" suffix, which is removed so they match the listed
        // names; a result of -1 selects the 90-degree branch below.
        int simpleCubeIndex = Array.IndexOf(simpleCubeNames, rotateTarget.name.Replace("(Clone)", string.Empty));
        for (int j = 0; j < ClearRotation.Length; ++j)
        {
            Vector3 clearVector;
            if (simpleCubeIndex >= 0)
            {
                var rot = SimpleClearRotations[simpleCubeNames[simpleCubeIndex]];
                // The integer Range excludes its upper bound, so any group index from 0 to Count-1
                // can come up, and that group's first entry becomes the goal.
                clearVector = rot[UnityEngine.Random.Range(0, rot.Count)][0];
            }
            else
            {
                // Range(0, 4) yields 0 to 3, so x and y are each 0, 90, 180 or 270 while z stays
                // 0; draws of 1 and 3 give (90, 270, 0).
                clearVector = new Vector3(UnityEngine.Random.Range(0, 4) * 90, UnityEngine.Random.Range(0, 4) * 90, 0.0f);
            }
            // The first goal may not be the zero rotation, and each later goal must be more than
            // 10 Euler units from the previous one. For example, (0,90,0) after (0,180,0) has
            // distance 90 and is kept, while a repeat has distance 0 and is redrawn.
            if ((j == 0 && clearVector != Vector3.zero) || (j != 0 && Vector3.Distance(clearVector, ClearRotation[j - 1]) > 10f))
            {
                ClearRotation[j] = clearVector;
            }
            else
            {
                // Stepping j back makes the loop's ++j retry the same slot with a fresh random
                // draw.
                --j;
            }
        }
        // 0要素目はチュートリアルアリバイのやつをセットする
        if ( PlayerPrefs.GetInt( "RotateTutorial" ) == 0) {
            // GetInt returns 0 for a missing key too, so this fixed first goal also applies when
            // the value has never been stored.
            ClearRotation[0] = new Vector3(270, 270, 0);
        }
    }

    bool NearEnoughToClear()
    {
        var goalIndex = Array.IndexOf(simpleCubeNames, rotateTarget.name.Replace("(Clone)", string.Empty));
        if (goalIndex >= 0)
        {
            // Each group is scanned with fresh flags, so a match needs the goal and the current
            // rotation to both lie within ClearEase of entries in the same group.
            var allSimilarClearRotation = SimpleClearRotations[simpleCubeNames[goalIndex]];
            foreach (List<Vector3> clearRotation in allSimilarClearRotation)
            {
                bool goalMatch = false;
                bool targetMatch = false;
                foreach (Vector3 curClear in clearRotation){
                    // Table entries are applied after the map's start rotation, making them
                    // relative to it, while the goal itself is compared as an absolute Euler
                    // rotation.
                    if (Quaternion.Angle(mapManager.StartRotation() * Quaternion.Euler(curClear), Quaternion.Euler(GetClearRotation())) < ClearEase)
                    {
                        goalMatch = true;
                    }
                    if (Quaternion.Angle(mapManager.StartRotation() * Quaternion.Euler(curClear), rotateTarget.transform.rotation) < ClearEase)
                    {
                        targetMatch = true;
                    }
                    // Tested after each entry, so the scan stops as soon as one group satisfies
                    // both conditions.
                    if(goalMatch && targetMatch){
                        return true;
                    }
                }
            }
            return false;
        }
        else
        {
            // Names not in the table must reach the goal's own orientation within ClearEase
            // degrees.
            return Quaternion.Angle(rotateTarget.transform.rotation, Quaternion.Euler(GetClearRotation())) < ClearEase;
        }
    }

    Vector3 GetDiffRotation()
    {
        // Component-wise Euler difference without wrapping, so a current 350 against a goal of 10
        // gives 340 rather than -20.
        return rotateTarget.transform.eulerAngles - GetClearRotation();
    }
}
