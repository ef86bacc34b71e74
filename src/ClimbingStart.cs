/*
 * Hands an Enemy-tagged collider entering this trigger the TreeObject found on this object or a
 * parent during Awake.
 */
using UnityEngine;

public class ClimbingStart : MonoBehaviour
{
    TreeObject ownerTree;

    private void Awake()
    {
        ownerTree = gameObject.GetComponentInParent<TreeObject>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            Enemy enemy = collision.gameObject.GetComponent<Enemy>();

            enemy.OnEnterClimbingStart(ownerTree);
        }
    }
}
