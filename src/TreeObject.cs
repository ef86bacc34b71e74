/*
 * A tree with hit points that enemies wear down. Each OnEnemyArrived while the tree is alive
 * removes one point and plays its audio, and every HP change redraws the child TreeHPBar.
 * StartInternal finds the climbing start point and fills HP to maxHP.
 */
using UnityEngine;

public class TreeObject : GameObjectBase
{
    public int maxHP;

    public Vector2 climbingStartPoint
    {
        get;
        private set;
    }

    private TreeHPBar hpBar;
    private int currentHP;
    private AudioSource audiosource;

    public int HP
    {
        get
        {
            return currentHP;
        }
        set
        {
            currentHP = value;
            // hpBar must already be found, which Awake does, before any HP change.
            hpBar.SetHP(currentHP, maxHP);
        }
    }

    void Awake()
    {
        hpBar = GetComponentInChildren<TreeHPBar>();
        audiosource = GetComponent<AudioSource>();
    }

    // Use this for initialization
    protected override void StartInternal () {
        bool climbingStartFound = false;
        foreach(Transform child in gameObject.transform)
        {
            if (child.CompareTag("ClimbingStart"))
            {
                var collider = child.GetComponent<BoxCollider2D>();
                // Bottom center of the ClimbingStart collider's world bounds.
                climbingStartPoint = collider.bounds.min + new Vector3(collider.bounds.extents.x, 0, 0);
                climbingStartFound = true;
                break;
            }
        }

        if (!climbingStartFound)
        {
            Debug.LogError("TreeObject should have a child gameobject tagged 'ClimbingStart'!");
            climbingStartPoint = transform.position;
            climbingStartFound = true;
        }

        HP = maxHP;
	}
	
	// public
    public bool IsAlive()
    {
        return HP > 0;
    }

    //SOUND

    public bool IsPlayingSfx()
    {
        return audiosource != null && audiosource.isPlaying;
    }

    public void OnEnemyArrived()
    {
        // HP only drops while it is positive, so with a non-negative maxHP it stops at zero.
        if (IsAlive())
        {
            HP -= 1;
            if (audiosource != null)
            {
                audiosource.Play();
            }
        }
    }
}
