/*
 * Card asset: name, description, image and a flag for special cards.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FILENAME", menuName = "CardData")]
public class CardData : ScriptableObject
{
    public string cardName;
    public string description;
    public Sprite image;
    public bool special;
}
