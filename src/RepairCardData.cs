/*
 * Repair card asset adding cost, amount, repair type and target to CardData.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "RepairCard", order = 0)]
public class RepairCardData : CardData
{
    public int cost;
    public int amount;
    public RepairType repairType;
    public RepairTarget repairTarget;

}
