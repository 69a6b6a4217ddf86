/*
 * Fires the static onTick event every 0.5 seconds and counts ticks; after Stop, any Clock destroys
 * itself on its next Update.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
    public const float TickTime = 0.5f;
    public static int TicksElapsed;
    private float timer;

    public delegate void OnTick();
    public static event OnTick onTick;

    private static bool stop = false;

    void Update()
    {
        if (stop) {
            Destroy(this.gameObject);
        }
        timer += Time.deltaTime;
        if (timer >= TickTime)
        {
            // Resetting to zero drops the overshoot, so ticks land slightly later than exact 0.5 s
            // steps.
            timer = 0f;
            TicksElapsed++;
            onTick?.Invoke();
        }
    }

    public static void Stop() {
        stop = true;
    }
}
