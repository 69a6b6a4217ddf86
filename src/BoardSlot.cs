/*
 * Lets the player place the LED light on this board slot. While LightSlot is waiting for a target,
 * hovering tints the slot green, and a click spawns the LED here, passes it to the robot and
 * finishes the light-card animation.
 */
using UnityEngine;

public class BoardSlot : MonoBehaviour
{
    public bool isEmpty = true;

    private Color startColor;
    private Renderer myRenderer;
    public int weight;

    /// <summary>
    /// Caches the renderer and its starting color so OnMouseExit can restore the tint.
    /// </summary>
    private void Start() {
        myRenderer = gameObject.GetComponent<Renderer>();
        startColor = gameObject.GetComponent<Renderer>().material.color;
    }

    private void OnMouseEnter() {
        if (!LightSlot.Instance.isLightSelectable) {
            return;
        }
        myRenderer.material.color = Color.green;
    }

    private void OnMouseExit() {
        myRenderer.material.color = startColor;
    }

    private void OnMouseOver() {
        if (!Input.GetMouseButtonDown(0)) {
            return;
        }

        if (!LightSlot.Instance.isLightSelectable) {
            return;
        }

        // Any LED already held in Robot.Instance.LED is destroyed first, so each placement
        // replaces the previous light.
        if (Robot.Instance.LED != null) {
            Destroy(Robot.Instance.LED);    
        }
        GameObject go = Instantiate(LightSlot.Instance.ledLightPrefab, transform.position, Quaternion.identity);
        // Clearing the flag stops every board slot from reacting to hover or clicks until another
        // special card is inserted.
        LightSlot.Instance.isLightSelectable = false;

        Robot.Instance.AttractToLight(go);

        LightSlot.Instance.FinishCardAnim();
    }
}
