/*
 * UI hand card that shows a CardData and reports pointer events to CardManager. Hovering enlarges
 * the card slightly and shows it in the magnified view, clicking magnifies and selects it, and
 * leaving shrinks it again. The interactable flag blocks all three.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public Image imageSlot;
    public TextMeshProUGUI nameSlot, descriptionSlot;
    public CardData CardData { get; set; }
    public bool interactable = true;

    public virtual void FillData(CardData cardData)
    {    
        // Child objects are found by path, so the card prefab must contain these exact names;
        // special cards also reveal the light panel.
        imageSlot = transform.Find("RightPanel/MainImage").GetComponent<Image>(); 
        nameSlot = transform.Find("RightPanel/NamePanel/NameText").GetComponent<TextMeshProUGUI>();
        descriptionSlot = transform.Find("RightPanel/DescriptionText").GetComponent<TextMeshProUGUI>();
        if (cardData.special) {
            transform.Find("LeftPanelForLight").gameObject.SetActive(true);
        }
        imageSlot.sprite = cardData.image;
        nameSlot.text = cardData.cardName;
        descriptionSlot.text = cardData.description;
        this.CardData = cardData;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!interactable) {
            return;
        }
        transform.localScale = new Vector3(1.05f, 1.05f, 1f);
        CardManager.Instance.MagnifyCard(CardData);
    }

    //Detect when Cursor leaves the GameObject
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!interactable) {
            return;
        }
        transform.localScale = new Vector3(1f, 1f, 1f);
        CardManager.Instance.StopMagnifying();

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!interactable) {
            return;
        }
        // Magnify runs before select because MagnifyCard does nothing once a card is selected.
        CardManager.Instance.MagnifyCard(CardData);
        CardManager.Instance.SelectCard(this);
    }

    /// <summary>
    /// Hides all three left panels. When CardManager removes the Card component from the reused
    /// magnified view, this keeps panels from the previous card from staying visible.
    /// </summary>
    void OnDestroy() {
        transform.Find("LeftPanelForLight").gameObject.SetActive(false);
        transform.Find("LeftPanelForTowers").gameObject.SetActive(false);
        transform.Find("LeftPanelForRepair").gameObject.SetActive(false);
    }
}
