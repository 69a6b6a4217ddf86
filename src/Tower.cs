using UnityEngine;

/// <summary>
/// Built by the robot. On each clock tick it hits the enemy in range that is furthest along its
/// path, and a slowing tower also slows that enemy unless it is already slowed.
/// </summary>
public class Tower : MonoBehaviour
{
    private int damage;
    private float range;
    private float slowDown;

    void Start()
    {
        Clock.onTick += Shoot;
    }

    public void FillData(TowerCardData data)
    {
        damage = data.damage;
        range = data.range;
        slowDown = data.slowDown;
    }

    private void Shoot()
    {
        Enemy target = null;
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            if (Vector3.Distance(enemy.transform.position, transform.position) <= range && (target == null || enemy.distanceLeft < target.distanceLeft))
            {
                target = enemy;
            }
        }
        if (target == null)
        {
            return;
        }
        target.DamageSelf(damage);
        if (slowDown > 0f && target.slowDown == 0f)
        {
            target.SlowDown(slowDown);
        }
    }

    private void OnDestroy()
    {
        Clock.onTick -= Shoot;
    }
}
