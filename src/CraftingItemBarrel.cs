/*
 * Animates a freshly crafted barrel icon from its crafting slot to a random point in the
 * crafted-barrels area, then spawns the real barrel there. CraftingSlot calls Initialize right
 * after instantiating it, which records the start scale and positions and plays the sound. Start
 * stamps the time, and Update drives the flight over flyingDuration seconds. At the end Update
 * instantiates the barrel, hides this sprite and keeps the object alive until the sound ends.
 */
using UnityEngine;

public class CraftingItemBarrel : CraftingItemBase
{
    public GameObject barrel;
    public float flyingDuration;
    public float oversizeScale; // scale afte reaching the area

    private float creationTimestamp;
    private GameObject barrelsContainer;
    private GameObject craftedBarrelsArea;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private Vector3 startScale;
    private bool createdItem;

    private void Awake()
    {
        barrelsContainer = GameObject.Find("Barrels");
        craftedBarrelsArea = barrelsContainer.transform.Find("craftedBarrelsArea").gameObject;
    }

    // Start is called before the first frame update
    private void Start()
    {
        creationTimestamp = Time.time;
        createdItem = false;
    }

    // Update is called once per frame
    private void Update()
    {
        bool destroyThis = false;

        // t is the normalized flight progress, clamped to 1 at the end, and reaching 1 also flags
        // the final step.
        float t = (Time.time - creationTimestamp) / flyingDuration;
        if (t >= 1f)
        {
            t = 1f;
            destroyThis = true;
        }

        // Position
        float posX = Mathf.Lerp(startPosition.x, targetPosition.x, t);
        float posY;
        // The first 20% is a rise of exactly one unit (0.2 × 5), then the icon glides from that
        // raised height down to the target.
        if (t <= 0.2)
        {
            posY = startPosition.y + (t * 5f);
        }
        else
        {
            posY = Mathf.Lerp(startPosition.y + 1f, targetPosition.y, (t - 0.2f) / 0.8f);
        }
        transform.position = new Vector3(posX, posY, 0);

        // Scale
        Vector3 currentScale;
        if (t <= 0.5)
        {
            currentScale = new Vector3(Mathf.Lerp(startScale.x, oversizeScale, t * 2),
                                       Mathf.Lerp(startScale.y, oversizeScale, t * 2),
                                       1);
        }
        else
        {
            // Grows to oversizeScale by the midpoint, then shrinks to 1; at t = 0.75 the scale is
            // halfway between oversizeScale and 1.
            currentScale = new Vector3(Mathf.Lerp(oversizeScale, 1, (t * 2) - 1),
                                       Mathf.Lerp(oversizeScale, 1, (t * 2) - 1),
                                       1);
        }
        transform.localScale = currentScale;

        // Destroy and create a new barrel in the barrels container.
        if (destroyThis && !createdItem)
        {
            // Update keeps running while the object waits for its sound, so this flag stops a
            // second barrel from being spawned.
            createdItem = true;
            Instantiate(barrel, transform.position, Quaternion.identity, barrelsContainer.transform);
            GetComponent<SpriteRenderer>().enabled = false;
            Destroy(gameObject, GetSfxRemainingTime()); // to let it play
        }
    }

    public override void Initialize(CraftingSlot slot)
    {
        Transform slotBG = slot.transform.Find("item_background/item_sprite");

        // Set the same sprite first, to set the origin of the object to the same point (just to make the following calcualtions easier).
        GetComponent<SpriteRenderer>().sprite = barrel.GetComponent<SpriteRenderer>().sprite;

        // Initial scale
        Sprite slotSprite = slotBG.GetComponent<SpriteRenderer>().sprite;
        Sprite thisSprite = GetComponent<SpriteRenderer>().sprite;
        // The ratio of slot sprite size to barrel sprite size makes the icon start exactly as
        // large as the slot picture.
        startScale = new Vector3(slotSprite.bounds.size.x / thisSprite.bounds.size.x,
                                 slotSprite.bounds.size.y / thisSprite.bounds.size.y,
                                 1);

        // Positions
        startPosition = slotBG.position;
        transform.position = startPosition;
        Bounds deliveredBarrelArea = craftedBarrelsArea.GetComponent<BoxCollider2D>().bounds;
        targetPosition = new Vector3(UnityEngine.Random.Range(deliveredBarrelArea.min.x, deliveredBarrelArea.max.x), UnityEngine.Random.Range(deliveredBarrelArea.min.y, deliveredBarrelArea.max.y));

        PlayCraftingDoneSfx();
    }
}
