/*
 * Singleton holding player health and the kill count. DamagePlayer ends the run at zero health: it
 * stops the clock and music, plays death particles, hides the hand and quits 20 seconds later.
 * StartGame shuffles, draws five cards and starts the waves, while EndGame hands control to the
 * tutorial UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public int playerHP = 10;
    public int enemiesDead;
    public AudioSource source;
    public AudioClip playerHit;
    public ParticleSystem deathParticles;
    public static GameManager Instance { get; private set; }

    public Image fader;

    private void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
    }

    public void DamagePlayer(int amount = 1) {
        source.PlayOneShot(playerHit);
        playerHP -= amount;
        Debug.Log(playerHP);
        if (playerHP <= 0) {
            GameOver();
        }
    }

    private void GameOver() {
        Clock.Stop();
        SoundManager.Instance.StopMusic();
        deathParticles.Play();
        CardManager.Instance.handPanel.gameObject.SetActive(false);
        StartCoroutine(RestartGame());
    }

    private IEnumerator RestartGame() {
        yield return new WaitForSeconds(20);
        Application.Quit();
    }

    public void StartGame() {
        // Shuffling before the draw makes the opening five cards random.
        CardManager.Instance.Shuffle();
        CardManager.Instance.Draw(5);
        WaveManager.Instance.StartGame();
    }

    public void EndGame() {
        CardManager.Instance.handPanel.gameObject.SetActive(false);
        TutorialManager.Instance.tutorialUI.SetActive(true);
        TutorialManager.Instance.EnableProgress();
        TutorialManager.Instance.ProgressTutorial(false);
    }

    /// <summary>
    /// Waits 2 s, fades the fader image from transparent to black over 3 s, then quits 5 s later.
    /// </summary>
    public IEnumerator FadeOut() {
        yield return new WaitForSeconds(2);
        float timer = 0f;
        Color start =  new Color(0f, 0f ,0f, 0f);
        Color end = Color.black;
        while (timer < 3) {
            timer += Time.deltaTime;
            fader.color = Color.Lerp(start, end, timer / 3);
            yield return null;
        }
        yield return new WaitForSeconds(5);
        Application.Quit();
    }
}
