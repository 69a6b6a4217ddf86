/*
 * Runs the tutorial as a singleton. progress indexes texts, and each advance shows the next text,
 * invokes that entry's function if it has one, and plays the next voice clip in rotation. A left
 * click on this object advances the tutorial unless progressDisabled is set, and forced calls skip
 * that check. The public step methods reveal UI with SlideUp, draw cards, disable clicking and
 * start coroutines that poll other singletons each frame, forcing an advance once the game reaches
 * the expected state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Start reads texts[progress] right away, so the list needs an entry at the starting index.
    /// </summary>
    public List<TutorialText> texts;
    public AudioClip[] talk = new AudioClip[3];
    public int progress;
    public GameObject gameUI; 
    public GameObject cardSlot;
    public GameObject lightSlot;
    public GameObject decorations;
    public GameObject tutorialUI;
    public ParticleSystem cardSlotParticles;
    public ParticleSystem lightSlotParticles;
    private TextMeshProUGUI tutorialText;
    /// <summary>
    /// Blocks click advances and the hover colour changes, but ProgressTutorial(true) ignores it.
    /// </summary>
    private bool progressDisabled;
    public AudioSource source;
    private int talkIndex;

    public static TutorialManager Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroys only this component, not its GameObject, so the first instance stays
            // reachable through Instance.
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
        }
    }
    
    public void DisableProgress()
    {
        progressDisabled = true;
        tutorialUI.GetComponentInChildren<Image>().color = new Color(0.30f, 0.39f, 0.38f, 0.9f);
    }

    public void EnableProgress()
    {
        progressDisabled = false;
        tutorialUI.GetComponentInChildren<Image>().color = new Color(0.51f, 0.61f, 0.73f, 0.9f);
    }

    void Start()
    {
        tutorialText = tutorialUI.GetComponentInChildren<TextMeshProUGUI>();
        gameUI.SetActive(false);
        cardSlot.SetActive(false);
        lightSlot.SetActive(false);
        tutorialUI.SetActive(true);
        tutorialText.text = texts[progress].text;
    }

    void OnMouseOver()
    {
        // OnMouseOver runs every frame the cursor is over this object's collider, so the
        // button-down check gives one advance per click.
        if (Input.GetMouseButtonDown(0))
        {
            ProgressTutorial();
        }
    }

    void OnMouseEnter()
    {
        if (!progressDisabled)
        {
            tutorialUI.GetComponentInChildren<Image>().color = new Color(0.43f, 0.73f, 0.73f, 0.9f);
        }
    }

    void OnMouseExit()
    {
        if (!progressDisabled)
        {
            tutorialUI.GetComponentInChildren<Image>().color = new Color(0.51f, 0.61f, 0.73f, 0.9f);
        }
    }

    public void ProgressTutorial(bool force = false)
    {
        
        if (progressDisabled && !force)
        {
            return;
        }
        // progress moves before the text and function are read, so the entry that Start shows is
        // never shown again by this method.
        progress += 1;
        
        tutorialText.text = texts[progress].text;
        if (texts[progress].function != null)
        {
            texts[progress].function.Invoke();
        }
        // Steps from 23 on play no voice, but talkIndex still rotates.
        if (progress < 23)
        {
            source.PlayOneShot(talk[talkIndex]);
        }
        talkIndex = talkIndex == talk.Length - 1 ? 0 : talkIndex + 1;
        
    }

    /// <summary>
    /// Waits amount seconds (6 by default) and then advances with force, so disabled clicks don't
    /// stop it.
    /// </summary>
    IEnumerator AutoProgress(float amount = 6.0f)
    {
        yield return new WaitForSeconds(amount);
        ProgressTutorial(true);
    }

    public void ShowCardSlotAndDraw2()
    {
        SoundManager.Instance.PlayTutorialBuildA();
        var pos = cardSlot.transform.position;
        // Slides the card slot in over 1.5 seconds, from 12 units to the right onto its current
        // spot. SlideUp also activates it, because Start hid it.
        StartCoroutine(SlideUp(cardSlot.transform, pos + Vector3.right * 12.0f, pos, 1.5f));
        CardManager.Instance.Draw(2);
        StartCoroutine(WaitForInsertCard());
        DisableProgress();
    }
    
    /// <summary>
    /// Polls once per frame until the slot holds a card, then advances with force, since the caller
    /// disabled clicks.
    /// </summary>
    IEnumerator WaitForInsertCard()
    {
        while (!CardSlot.Instance.HasCard())
        {
            yield return null;
        }
        ProgressTutorial(true);
    }

    public void CreateWave()
    {
        WaveManager.Instance.CreateWave(true);
        StartCoroutine(AutoProgress());
    }
    
    public void StartDebuffs()
    {
        gameUI.SetActive(true);
        SoundManager.Instance.PlayTutorialBuildB();
        var pos = gameUI.transform.position;
        StartCoroutine(SlideUp(gameUI.transform, pos + Vector3.right * 12.0f, pos, 1.5f));
        Robot.Instance.StartDebuffs();
        StartCoroutine(AutoProgress());
    }
    
    public void DrawRepair()
    {
        CardManager.Instance.Draw(1);
        StartCoroutine(WaitForRepair());
    }

    /// <summary>
    /// Waits in two stages. The first forced advance comes as soon as repairing begins. Once cards
    /// are being drawn, clicks are enabled first so the unforced advance passes the
    /// progressDisabled check.
    /// </summary>
    IEnumerator WaitForRepair()
    {
        while (Robot.Instance.currentState != Robot.RobotStates.Repairing)
        {
            yield return null;
        }

        ProgressTutorial(true);
        
        while (Robot.Instance.currentState != Robot.RobotStates.DrawingCards)
        {
            yield return null;
        }
        
        EnableProgress();
        ProgressTutorial(false);
    }

    public void DrawLight()
    {
        CardManager.Instance.Draw(1);
        SoundManager.Instance.PlayTutorialBuildB();
        var pos = lightSlot.transform.position;
        StartCoroutine(SlideUp(lightSlot.transform, pos + Vector3.right * 10.0f, pos, 1f, null, 0.3f));
        decorations.SetActive(true);
        DisableProgress();
        StartCoroutine(WaitForLight());
    }

    /// <summary>
    /// After the robot starts waiting for light, one more card is drawn. Forced advances then
    /// follow the switch to GoingToBuild, the switch to Patrol, and six enemy deaths, after which
    /// clicks are enabled again.
    /// </summary>
    IEnumerator WaitForLight()
    {
        while (!Robot.Instance.waitingForLight)
        {
            yield return null;
        }
        CardManager.Instance.Draw(1);
        while (Robot.Instance.currentState != Robot.RobotStates.GoingToBuild)
        {
            yield return null;
        }
        
        ProgressTutorial(true);
        
        while (Robot.Instance.currentState != Robot.RobotStates.Patrol)
        {
            yield return null;
        }
        
        ProgressTutorial(true);
        
        while (GameManager.Instance.enemiesDead < 6)
        {
            yield return null;
        }
        
        ProgressTutorial(true);
        EnableProgress();
    }

    public void EndTutorial()
    {
        SoundManager.Instance.FadeMusicIn();
        // Blocks any further click, since the last text has already been shown. It runs before
        // tutorialUI is hidden, while its Image can still be found.
        DisableProgress();
        tutorialUI.SetActive(false);
        GameManager.Instance.StartGame();
    }
    
    /// <summary>
    /// Plays the optional particles, waits initialWait seconds, activates the object, then lerps it
    /// from start to target over duration seconds. Vector3.Lerp clamps timer/duration, so an
    /// overshoot on the last frame still ends exactly on the target. With a duration of 0 the loop
    /// is skipped and the object is not moved.
    /// </summary>
    public static IEnumerator SlideUp(Transform objectToMove, Vector3 startPosition, Vector3 targetPosition, float duration, ParticleSystem particles = null, float initialWait = 0f)
    {
        if (particles != null)
        {
            particles.Play();
        }
        
        yield return new WaitForSeconds(initialWait);
        objectToMove.gameObject.SetActive(true);
        
        float timer = 0f;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            objectToMove.transform.position = Vector3.Lerp(startPosition, targetPosition, timer / duration);
            yield return null;
        }

        if (particles != null)
        {
            particles.Stop();
        }
    }
}
