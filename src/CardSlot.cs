/*
 * Slot for non-special cards. With a non-special card selected and the slot empty, hovering lights
 * its lamps, and a click hands the card to CardManager.InsertCard, which stores it here through
 * InsertCard; a 3D card prop is then lowered into the slot. TakeCard later returns the stored
 * card's data, destroys the hidden hand card and sinks the prop out of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CardSlot : MonoBehaviour
{
    [SerializeField] Card card;
    public GameObject cardPrefab;

    public static CardSlot Instance { get; private set; }

    private Vector3 cardInitPos;

    void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
        // The prop's editor position is the start point that every insert animation begins from.
        cardInitPos = cardPrefab.transform.position;
    }    
    
    public List<Light> lights = new List<Light>();


    private void OnMouseEnter() {
        if (CardManager.Instance.SelectedCard == null || CardManager.Instance.SelectedCard.CardData.special || HasCard()) {
            return;
        }
        foreach (Light light in lights) {
            light.gameObject.SetActive(true);
        }
    }

    private void OnMouseExit() {
        foreach (Light light in lights) {
            light.gameObject.SetActive(false);
        }
    }

    private void OnMouseOver() {
        if (!Input.GetMouseButtonDown(0)) {
            return;
        }

        if (CardManager.Instance.SelectedCard == null) {
            return;
        }
        if (CardManager.Instance.SelectedCard.CardData.special || HasCard()) {
            return;
        }

        // This runs before the prop animation and stores the selected card here via
        // CardSlot.Instance.InsertCard, so HasCard is true from now on.
        CardManager.Instance.InsertCard();
        cardPrefab.SetActive(true);
        cardPrefab.transform.position = cardInitPos;
        StartCoroutine(AnimateCard());
        foreach (Light light in lights) {
            light.gameObject.SetActive(false);
        }
    }

    private IEnumerator AnimateCard() {
        SoundManager.Instance.PlayCardInsert();
        float timer = 0f;
        // Moves the prop 4 units down from cardInitPos over 0.5 seconds.
        Vector3 targetPos = cardPrefab.transform.position + Vector3.down * 4;
        while (timer < .5f) {
            timer += Time.deltaTime; 
            cardPrefab.transform.position = Vector3.Lerp(cardInitPos, targetPos, timer / .5f);
            yield return null;
        }
    }

    public bool HasCard() {
        return this.card != null;
    }

    public void InsertCard(Card insertedCard) {
        if (this.card != null) {
            return;
        }
        this.card = insertedCard;
    }

    /// <summary>
    /// Expects a held card, since card.gameObject is read without a check. Destroy takes effect at
    /// frame end, so oldCard.CardData can still be read; afterwards the destroyed card compares
    /// equal to null, so HasCard turns false and the slot accepts another card.
    /// </summary>
    public CardData TakeCard() {
        StartCoroutine(FinishAnimateCard());
        Card oldCard = card;
        Destroy(card.gameObject);
        return oldCard.CardData;
    }

    private IEnumerator FinishAnimateCard() {
        float timer = 0f;
        Vector3 initPos = cardPrefab.transform.position;
        Vector3 targetPos = cardPrefab.transform.position + Vector3.down * 4;
        while (timer < .3f) {
            timer += Time.deltaTime; 
            cardPrefab.transform.position = Vector3.Lerp(initPos, targetPos, timer / .3f);
            yield return null;
        }
        cardPrefab.SetActive(false);
    }
}
