/*
 * Launches a spawned bullet once toward the player, aimed by its firing enemy.
 */
using UnityEngine;

public class BulletControl : MonoBehaviour
{
    public EnemyControl enemy;
    private Rigidbody2D rb;
    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        rb.AddForce(enemy.getWay()*500);
    }
}
