/*
 * Hand card view for repair cards: fills the base card fields, then shows the repair panel with
 * cost, target and amount.
 */
using UnityEngine;
using TMPro;

public class RepairCard : Card
{
    public TextMeshProUGUI costTextSlot, typeTextSlot, amountTextSlot;

    /// <summary>
    /// This field hides the inherited CardData property inside RepairCard; base.FillData still sets
    /// the property.
    /// </summary>
    private RepairCardData CardData;

    public override void FillData(CardData data)
    {
        base.FillData(data);

        costTextSlot = transform.Find("LeftPanelForRepair/Cost/CostText").GetComponent<TextMeshProUGUI>(); 
        typeTextSlot = transform.Find("LeftPanelForRepair/RepairType/RepairTypeText").GetComponent<TextMeshProUGUI>(); 
        amountTextSlot = transform.Find("LeftPanelForRepair/RepairValueText").GetComponent<TextMeshProUGUI>(); 

        transform.Find("LeftPanelForRepair").gameObject.SetActive(true);

        // The cast throws for data that is not a RepairCardData.
        RepairCardData cardData = (RepairCardData) data;

        costTextSlot.text = cardData.cost.ToString();
        typeTextSlot.text = cardData.repairTarget == RepairTarget.INTEGRITY ? "INT": "SPD";
        // An amount of 0 is shown as MAX, and any target other than INTEGRITY shows SPD.
        amountTextSlot.text = cardData.amount == 0 ? "MAX" :cardData.amount.ToString();

        CardData = cardData;
    }
}
