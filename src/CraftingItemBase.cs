/*
 * Base for crafted items: subclasses set themselves up from a CraftingSlot, and the helpers play
 * the finishing sound once and report how long it still has to play.
 */
using UnityEngine;

public abstract class CraftingItemBase : MonoBehaviour
{
    abstract public void Initialize(CraftingSlot slot);

    public void PlayCraftingDoneSfx()
    {
        AudioSource source = GetComponent<AudioSource>();

        if (source != null)
        {
            source.loop = false;
            source.Play();
        }
    }

    public float GetSfxRemainingTime()
    {
        AudioSource source = GetComponent<AudioSource>();

        if (source != null)
        {
            return source.clip.length - source.time;
        }

        return 0f;
    }
}
