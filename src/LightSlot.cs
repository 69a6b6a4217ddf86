/*
 * Slot for special cards that lets the player place a light on the board. Clicking it with a
 * special card selected destroys that hand card, lowers a 3D card prop and sets isLightSelectable.
 * That flag keeps the slot's lamps on and lets a BoardSlot accept the light. The BoardSlot then
 * clears the flag and calls FinishCardAnim, which sinks and hides the prop and turns the lamps
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightSlot : MonoBehaviour
{
    [SerializeField] Card card;
    public GameObject cardPrefab;
    public bool isLightSelectable = false;
    public List<Light> lights = new List<Light>();
    public static LightSlot Instance { get; private set; }
    public GameObject ledLightPrefab;

    private Vector3 cardInitPos;

    void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;
        cardInitPos = cardPrefab.transform.position;
    }    

    private void OnMouseEnter() {
        if (CardManager.Instance.SelectedCard == null || !CardManager.Instance.SelectedCard.CardData.special || HasCard()) {
            return;
        }
        foreach (Light light in lights) {
            light.gameObject.SetActive(true);
        }
    }

    private void OnMouseExit() {
        // While a board slot is being chosen, the lamps stay on even after the cursor leaves.
        if (isLightSelectable) {
            return ;
        }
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
        if (!CardManager.Instance.SelectedCard.CardData.special || HasCard()) {
            return;
        }

        // SelectedCard is not cleared here. Once the destroyed card's object is gone it compares
        // equal to null, so later selection checks treat nothing as selected.
        isLightSelectable = true;
        Destroy(CardManager.Instance.SelectedCard.gameObject);
        CardManager.Instance.StopMagnifying(true);

        cardPrefab.SetActive(true);
        StartCoroutine(AnimateCard());
    }
    private IEnumerator AnimateCard() {
        SoundManager.Instance.PlayCardInsert();
        float timer = 0f;
        Vector3 targetPos = cardPrefab.transform.position + Vector3.down * 4;
        while (timer < .5f) {
            timer += Time.deltaTime; 
            cardPrefab.transform.position = Vector3.Lerp(cardInitPos, targetPos, timer / .5f);
            yield return null;
        }
    }

    public void FinishCardAnim()
    {
        StartCoroutine(FinishCardAnimation());
    }

    private IEnumerator FinishCardAnimation() {
        SoundManager.Instance.PlayLightOn();
        float timer = 0f;
        Vector3 initPos = cardPrefab.transform.position;
        // This moves the prop only 1 unit further down, over 0.3 seconds, after the 4 units of
        // AnimateCard.
        Vector3 targetPos = cardPrefab.transform.position + Vector3.down ;
        while (timer < .3f) {
            timer += Time.deltaTime; 
            cardPrefab.transform.position = Vector3.Lerp(initPos, targetPos, timer / .3f);
            yield return null;
        }
        // Returning the prop to its start leaves it ready for the next special card.
        cardPrefab.transform.position = cardInitPos;
        cardPrefab.SetActive(false);
        foreach (Light light in lights) {
            light.gameObject.SetActive(false);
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
    /// Expects a held card. Destroy is deferred, so the old card's data can still be returned.
    /// </summary>
    public CardData TakeCard() {
        Card oldCard = card;
        Destroy(card.gameObject);
        return oldCard.CardData;
    }
}
