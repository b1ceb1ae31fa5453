/*
 * Gives each sound effect and music track its own AudioSource, all added to this GameObject in
 * Awake, so several sounds can play at once and each can be stopped or faded on its own. The play
 * methods start their clip from the beginning. The rhythm track starts silent in a loop, and two
 * coroutines fade its volume up or down; starting one fade stops the other by name.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour {
    private AudioSource tapS;
    public AudioClip tap;

    private AudioSource successS;
    public AudioClip success;

    private AudioSource hitS;
    public AudioClip hit;

    private AudioSource openingS;
    public AudioClip opening;

    private AudioSource rotateS;
    public AudioClip rotate;

    private AudioSource BGMS;
    public AudioClip BGM;

    private AudioSource BGMRhythmS;
    public AudioClip BGMRhythm;

    private AudioSource buttonS;
    public AudioClip button;

    private AudioSource speedUpS;
    public AudioClip speedUp;

    private AudioSource scoreS;
    public AudioClip score;

    private AudioSource stageAppearS;
    public AudioClip stageAppear;

    // Use this for initialization
    void Awake() {
        // Tap and hit play at 0.8 volume; the other sources keep the default volume.
        tapS = gameObject.AddComponent<AudioSource>();
        tapS.clip = tap;
        tapS.volume = 0.8f;

        successS = gameObject.AddComponent<AudioSource>();
        successS.clip = success;

        hitS = gameObject.AddComponent<AudioSource>();
        hitS.clip = hit;
        hitS.volume = 0.8f;

        openingS = gameObject.AddComponent<AudioSource>();
        openingS.clip = opening;

        rotateS = gameObject.AddComponent<AudioSource>();
        rotateS.clip = rotate;

        BGMS = gameObject.AddComponent<AudioSource>();
        BGMS.clip = BGM;

        BGMRhythmS = gameObject.AddComponent<AudioSource>();
        BGMRhythmS.clip = BGMRhythm;

        buttonS = gameObject.AddComponent<AudioSource>();
        buttonS.clip = button;

        speedUpS = gameObject.AddComponent<AudioSource>();
        speedUpS.clip = speedUp;

        scoreS = gameObject.AddComponent<AudioSource>();
        scoreS.clip = score;

        stageAppearS = gameObject.AddComponent<AudioSource>();
        stageAppearS.clip = stageAppear;
    }

    public void PlayOpening() {
        openingS.Play();
    }

    public void PlayTap() {
        tapS.Play();
    }

    public void PlaySuccess() {
        successS.Play();
    }

    public void PlayHit() {
        hitS.Play();
    }

    public void PlayRotate() {
        rotateS.Play();
    }

    public void PlayBGM() {
        // Stops the opening clip so it doesn't overlap the looping BGM.
        openingS.Stop();
        BGMS.loop = true;
        BGMS.Play();
    }

    public void PlayBGMRhythm() {
        BGMRhythmS.loop = true;
        // Starts muted and looping, so VolumeUpBGMRhythm can fade it in later without restarting
        // it.
        BGMRhythmS.volume = 0;
        BGMRhythmS.Play();
    }

    public void VolumeUpBGMRhythm() {
        // StopCoroutine with a string stops only coroutines that were started by name, which is
        // why both fades are started with strings; stopping the opposite fade keeps the two from
        // pulling the volume in different directions.
        StopCoroutine("VolumeDownBGMRhythmIE");
        StartCoroutine("VolumeUpBGMRhythmIE");
    }

    public IEnumerator VolumeUpBGMRhythmIE() {
        while(BGMRhythmS.volume < 1) {
            // Changes by 0.5 per second, so a full fade from 0 to 1 takes about two seconds.
            BGMRhythmS.volume += Time.deltaTime * 0.5f;
            yield return null;
        }
    }

    public void VolumeDownBGMRhythm() {
        StopCoroutine("VolumeUpBGMRhythmIE");
        StartCoroutine("VolumeDownBGMRhythmIE");
    }

    public IEnumerator VolumeDownBGMRhythmIE() {
        // Mirrors the fade-in and ends once the volume reaches 0.
        while (BGMRhythmS.volume > 0) {
            BGMRhythmS.volume -= Time.deltaTime * 0.5f;
            yield return null;
        }
    }

    public void PlayButton() {
        buttonS.Play();
    }

    public void PlaySpeedUp() {
        speedUpS.Play();
    }

    public void PlayScore() {
        scoreS.Play();
    }

    public void PlayStageAppear() {
        stageAppearS.Play();
    }

}
