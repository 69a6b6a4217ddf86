/*
 * Keeps one SoundManager as Instance (a second copy destroys itself in Awake), plays the four
 * effect clips as one-shots on the effects source so they can overlap, and fades the music in from
 * silence over 2 s in a coroutine.
 */
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    public AudioSource music;
    public AudioSource effects;
    public AudioClip cardInsert, lightOn, tutorialBuildA, tutorialBuildB;

    private void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
    }

    public void PlayCardInsert() {
        effects.PlayOneShot(cardInsert);
    }

    public void PlayLightOn() {
        effects.PlayOneShot(lightOn);
    }

    public void PlayTutorialBuildA() {
        effects.PlayOneShot(tutorialBuildA);
    }

    public void PlayTutorialBuildB() {
        effects.PlayOneShot(tutorialBuildB);
    }

    public void FadeMusicIn() {
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// The music starts silent and reaches full volume after 2 s.
    /// </summary>
    private IEnumerator FadeIn() {
        float timer = 0f;
        music.volume = 0f;
        music.Play();
        while (timer < 2f) {
            timer += Time.deltaTime;
            // On the last frame timer/2 can pass 1, but Lerp clamps it, so the volume ends at 1.
            music.volume = Mathf.Lerp(0f, 1f, timer / 2f);
            yield return null;
        }
    }

    public void StopMusic() {
        music.Stop();
    }
}
