/*
 * Fills a tower hand card: after the base fields, it finds the damage and range texts by path,
 * shows the towers panel and writes both; non-tower data throws at the cast.
 */
using UnityEngine;
using TMPro;

public class TowerCard : Card
{
    public TextMeshProUGUI damageTextSlot, rangeTextSlot;

    public override void FillData(CardData data)
    {
        base.FillData(data);

        damageTextSlot = transform.Find("LeftPanelForTowers/DamageText").GetComponent<TextMeshProUGUI>();
        rangeTextSlot = transform.Find("LeftPanelForTowers/RangeText").GetComponent<TextMeshProUGUI>();

        transform.Find("LeftPanelForTowers").gameObject.SetActive(true);

        TowerCardData cardData = (TowerCardData) data;

        damageTextSlot.text = cardData.damage.ToString();
        rangeTextSlot.text = cardData.range.ToString();
    }
}
