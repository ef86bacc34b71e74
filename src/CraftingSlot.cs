using UnityEngine;

public class CraftingSlot : MonoBehaviour
{
    public float craftingTime; // Indicates how much time you have to be on this slot (and crafting) to get one item
    public GameObject itemToCraft;

    private AudioSource audiosource;
    private Transform progressbarFiller;
    private float currentProgressPercentage;

    /// <summary>
    /// Setting the value always redraws the progress bar.
    /// </summary>
    public float ProgressPercentage
    {
        get
        {
            return currentProgressPercentage;
        }
        private set
        {
            currentProgressPercentage = value;
            RefreshProgressbarOnHUD();
        }
    }

    private void Awake()
    {
        progressbarFiller = gameObject.transform.Find("progressbar_background/progressbar_filler");
        audiosource = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        ProgressPercentage = 0f;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<Player>().StartCrafting();
        }
    }

    private void OnTriggerStay2D(Collider2D collision) // Player is staying in the trigger
    {
        if (collision.CompareTag("Player"))
        {
            // Adds the share of craftingTime elapsed this frame as a percent, e.g. 0.1 s of a 2 s
            // craft adds 5.
            ProgressPercentage += Time.deltaTime / craftingTime * 100f;

            // Create as many items as needed (eg. a bigger time period could lead to produce more than 1 item).
            while (ProgressPercentage >= 100f)
            {
                // Carries the surplus over, so progress is not lost between items.
                ProgressPercentage -= 100f;
                GameObject item = Instantiate(itemToCraft, transform);
                item.GetComponent<CraftingItemBase>().Initialize(this);
            }

            // Play the sound of crafting if it's not playing already
            if (audiosource != null && !audiosource.isPlaying)
            {
                audiosource.Play();
            }
        }
    }

    /// <summary>
    /// Progress is kept when the player leaves, so crafting resumes where it stopped.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<Player>().StopCrafting();
            if (audiosource != null)
            {
                audiosource.Stop();
            }
        }
    }

    private void RefreshProgressbarOnHUD()
    {
        // The filler grows vertically, from 0 at empty to 1 at full.
        progressbarFiller.localScale = new Vector3(1f, currentProgressPercentage / 100f, 1f);
    }
}
