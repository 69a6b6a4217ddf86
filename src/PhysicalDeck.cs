/*
 * Holds a CardManager reference set in the editor and has no behavior of its own.
 */
using UnityEngine;

public class PhysicalDeck : MonoBehaviour
{
    public CardManager mngr;
}
