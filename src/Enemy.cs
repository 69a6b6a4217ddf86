/*
 * Walks an enemy along a spawn point's path in steps driven by Clock ticks, tracking distance
 * left, a timed slowdown and health. The enemy either dies or reaches the end of the path. Both
 * outcomes count it in GameManager.enemiesDead, and reaching the end also damages the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour
{
    public Image healthBar;
    public List<Transform> path = new List<Transform>();
    [field: SerializeField] public int health { get; private set; } = 50;
    [SerializeField] private float speed = 2f;
    private int maxHealth;
    public float slowDown { get; private set; }
    public int slowDownTicks = 7;
    private int currentTargetIndex = 1;
    private List<float> pathDistances;
    public float distanceLeft;
    private int tickCounter = 0;

    void Start()
    {
        Clock.onTick += Tick;
    }

    void AdjustHealthBar() {
        healthBar.fillAmount = (float)health / maxHealth;
    }

    /// <summary>
    /// Must be called after spawning: it sets health, speed and the path lists that Move indexes.
    /// </summary>
    public void FillData(EnemyData data, SpawnPoint spawnPoint) {
        health = maxHealth = data.health;
        AdjustHealthBar();
        speed = data.speed;
        path = spawnPoint.pathPoints;
        pathDistances = spawnPoint.distances;
    }

    /// <summary>
    /// Multiplies speed by amount and restarts the tick count. For example, speed 2 with amount 0.5
    /// becomes 1, and Tick restores 2 once the count passes slowDownTicks, which is the 8th tick
    /// with the default of 7.
    /// </summary>
    public void SlowDown(float amount) {
        tickCounter = 0;
        slowDown = amount;
        speed *= slowDown;
    }

    void RegainSpeed() {
        speed /= slowDown;
        slowDown = 0f;
    }

    public void DamageSelf(float amount) {
        // The cast truncates, so 9.9 damage removes 9.
        health -= (int)amount;
        AdjustHealthBar();
        if (health <= 0) {
            Die();
        }
    }

    private void Die() {
        GameManager.Instance.enemiesDead++;
        // Killing an enemy whose max health is 450 also calls EndGame.
        if (maxHealth == 450) {
            GameManager.Instance.EndGame();
        }
        Destroy(this.gameObject);
    }

    private void Tick()
    {
        tickCounter++;
        if (tickCounter > slowDownTicks && slowDown > 0f) {
            RegainSpeed();
        }
        StartCoroutine(Move());
    }

    IEnumerator Move()
    {
        float t = 0f;
        while (t < 0.25f)
        {
            yield return null;
            t += Time.deltaTime;
            // Each tick starts a 0.25 s move at speed * 4 units per second, so the enemy covers
            // about speed units per tick toward the current path point.
            transform.Translate((path[currentTargetIndex].position - transform.position).normalized * speed * 4 * Time.deltaTime);
            float distanceToNextNode = Vector3.Distance(transform.position, path[currentTargetIndex].position);
            // The distance to the next point plus that point's entry in the spawn point's
            // distances gives distanceLeft.
            distanceLeft = distanceToNextNode + pathDistances[currentTargetIndex];
            if (distanceToNextNode < 0.1f)
            {
                // If enemy is close to the next path point, set it as the new target.
                currentTargetIndex++;
                if (currentTargetIndex >= path.Count)
                {
                    Finish();
                }
            }
        }
    }

    void Finish()
    {
        GameManager.Instance.enemiesDead++;
        GameManager.Instance.DamagePlayer();
        // An enemy with max health 450 that reaches the end deals 4 more damage and calls EndGame.
        if (maxHealth == 450) {
            GameManager.Instance.DamagePlayer(4);
            GameManager.Instance.EndGame();
        }
        Destroy(this.gameObject);
    }

    void OnDestroy() 
    {
        // Unsubscribing keeps the static event from calling Tick on a destroyed enemy.
        Clock.onTick -= Tick;
    }
}
