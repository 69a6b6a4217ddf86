/*
 * Owns the draw deck, the hand and the single selected card. The deck is a queue loaded from
 * initialCards in Awake and reordered by Shuffle. Draw plays a lid-and-card animation and builds
 * one hand card per dequeued CardData. Hand cards call MagnifyCard, StopMagnifying and SelectCard,
 * and CardSlot calls InsertCard, which moves the selected card into the slot and hides it from the
 * hand. While a card is selected, the magnified view stays fixed on it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CardManager : MonoBehaviour
{
    public static CardManager Instance { get; private set; }

    public GameObject cardVisualPrefab;
    public GameObject towerCardVisualPrefab;
    public GameObject repairCardVisualPrefab;

    public GameObject newCardPrefab;

    public Transform handPanel;
    public GameObject magnifiedCard;
    public Transform lid;
    public GameObject cardPrefab;
    public Transform cardPrefabSpawnPoint, cardPrefabTargetPoint;
    public Transform lidDownPosition, lidUpPosition;

    public List<CardData> initialCards = new List<CardData>();
    private Queue<CardData> deck = new Queue<CardData>();
    public Card SelectedCard { get; private set; }

    /// <summary>
    /// A second instance removes only this component and keeps the first as Instance. The deck is
    /// filled in initialCards order, so without a Shuffle element 0 is drawn first.
    /// </summary>
    private void Awake() {
        if (Instance != null && Instance != this)
            Destroy(this);
        else
            Instance = this;

        foreach (CardData card in initialCards) {
            deck.Enqueue(card);
        }
    }

    public void Draw(int amount = 1)
    {
        // An empty deck skips the whole animation, including the lid. The loop below checks again
        // because amount can exceed the cards left; for example, Draw(5) with 3 cards draws 3.
        if (deck.Count <= 0) {
            return;
        }
        StartCoroutine(CardDrawEffects(amount));
    }

    /// <summary>
    /// Raises the lid over 0.3 seconds. For each card it flies a throwaway 3D card from the spawn
    /// point to the target point before creating the hand card, then waits 0.1 seconds and lowers
    /// the lid.
    /// </summary>
    private IEnumerator CardDrawEffects(int amount) {
        float lidUpDuration = .3f;
        float timer = 0f;
        while (timer < lidUpDuration) {
            timer += Time.deltaTime;
            lid.transform.position = Vector3.Lerp(lidDownPosition.position, lidUpPosition.position, timer / lidUpDuration);
            yield return null;
        }

        for (int i = 0; i < amount; i++) {
            if (deck.Count <= 0) {
                break;
            }
            GameObject go = Instantiate(cardPrefab, cardPrefabSpawnPoint.position, Quaternion.Euler(-90, 180, 0));
            timer = 0f;
            while (timer < 0.5f) {
                timer += Time.deltaTime;
                // The fraction uses the 0.3 s lid duration while the loop lasts 0.5 s; Lerp clamps
                // at 1, so the card arrives after 0.3 s and rests there for the remaining 0.2 s.
                go.transform.position = Vector3.Lerp(cardPrefabSpawnPoint.position, cardPrefabTargetPoint.position, timer / lidUpDuration);
                yield return null;
            }
            Destroy(go);

            CardData cardData = deck.Dequeue();

            GameObject newCardObject = Instantiate(newCardPrefab, handPanel);
            // The exact runtime type picks the component, so a subclass of these data types gets
            // none. GetComponent<Card> below finds the added component as long as it derives from
            // Card.
            if (cardData.GetType() == typeof(TowerCardData)) {
                newCardObject.AddComponent(typeof(TowerCard));
            } else if (cardData.GetType() == typeof(RepairCardData)) {
                newCardObject.AddComponent(typeof(RepairCard));
            } else if (cardData.GetType() == typeof(CardData)) {
                newCardObject.AddComponent(typeof(Card));
            }
            newCardObject.GetComponent<Card>().FillData(cardData);
        }
        yield return new WaitForSeconds(.1f);

        timer = 0f;
        while (timer < lidUpDuration) {
            timer += Time.deltaTime;
            lid.transform.position = Vector3.Lerp(lidUpPosition.position, lidDownPosition.position, timer / lidUpDuration);
            yield return null;
        }
    }

    public void Shuffle()
    {
        // Each position is swapped with a random index from itself to the end, so every order is
        // equally likely; a fresh System.Random is made on each call.
        List<CardData> cardDatas = deck.ToList();
        System.Random random = new System.Random();
        for (int i = 0; i < cardDatas.Count; i++)
        {
            int randomIndex = random.Next(i, cardDatas.Count);
            (cardDatas[i], cardDatas[randomIndex]) = (cardDatas[randomIndex], cardDatas[i]);
        }
        // Rebuilding the queue makes shuffled index 0 the next card drawn.
        Queue<CardData> cards = new Queue<CardData>();
        foreach (CardData data in cardDatas) {
            cards.Enqueue(data);
        }
        deck = cards;
    }

    public void MagnifyCard(CardData cardData)
    {
        // While a card is selected, the magnified view stays on it and hovering other cards
        // changes nothing.
        if (SelectedCard != null) {
            return;
        }
        // The old Card component must be gone now rather than at frame end, or GetComponent<Card>
        // below could return it instead of the newly added one. Its OnDestroy also hides the left
        // panels.
        StopMagnifying(true);

        if (cardData.GetType() == typeof(TowerCardData)) {
            magnifiedCard.AddComponent(typeof(TowerCard));
        } else if (cardData.GetType() == typeof(RepairCardData)) {
            magnifiedCard.AddComponent(typeof(RepairCard));
        } else if (cardData.GetType() == typeof(CardData)) {
            magnifiedCard.AddComponent(typeof(Card));
        }
        magnifiedCard.GetComponent<Card>().FillData(cardData);
        magnifiedCard.gameObject.SetActive(true);
    }

    public void StopMagnifying(bool force = false)
    {
        // Without force, leaving a card keeps the magnified view open while a selection exists.
        if (SelectedCard == null || force) {
            DestroyImmediate(magnifiedCard.GetComponent<Card>());
            magnifiedCard.gameObject.SetActive(false);
        }
    }

    public void SelectCard(Card card)
    {
        // Only the image tint marks selection: the previous card returns to white and the new one
        // turns green.
        if (SelectedCard != null)
            SelectedCard.GetComponent<Image>().color = Color.white;
        card.GetComponent<Image>().color = Color.green;
        SelectedCard = card;
    }

    public void CancelSelection()
    {
        if (SelectedCard != null)
            SelectedCard.GetComponent<Image>().color = Color.white;
        SelectedCard = null;
    }


    public void InsertCard()
    {
        if (SelectedCard == null) {
            return;
        }

        CardSlot.Instance.InsertCard(SelectedCard);

        // The hand card is hidden rather than destroyed because CardSlot now references it;
        // CardSlot.TakeCard destroys it later.
        SelectedCard.gameObject.SetActive(false);

        // Cleared without resetting the tint, since the card is no longer visible. The forced
        // StopMagnifying then closes the view that the selection had held open.
        SelectedCard = null;

        StopMagnifying(true);
    }
}
