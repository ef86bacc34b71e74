/*
 * Draws a segmented health bar from sprites: one filler per remaining hit point and one separator
 * between each pair of segments. Awake finds the first children named separators and fillers.
 * SetHP empties and rebuilds both of them on every call, so it needs those children and a
 * SpriteRenderer on this object.
 */
using UnityEngine;

public class TreeHPBar : MonoBehaviour
{
    public Sprite separatorSprite;
    public Sprite fillerSprite;
    public Vector2 filledAreaOffset;
    public int barWidth;

    private GameObject separatorsContainer;
    private GameObject fillersContainer;

    void Awake()
    {

        for (int i = 0; i < transform.childCount; i++)
        {
            if (separatorsContainer != null && fillersContainer != null)
            {
                break;
            }
            var child = transform.GetChild(i);
            if (child.name.Equals("separators") && separatorsContainer == null)
            {
                separatorsContainer = child.gameObject;
            }
            if (child.name.Equals("fillers") && fillersContainer == null)
            {
                fillersContainer = child.gameObject;
            }
        }
    }

    public void SetHP(int currentHP, int maxHP)
    {
        // remove all separators
        foreach (Transform t in separatorsContainer.transform)
        {
            Destroy(t.gameObject);
        }
        // add new separators
        var numOfSeparators = maxHP - 1;
        for (int i = 0; i < numOfSeparators; ++i)
        {
            var separator = new GameObject("separator_" + i, typeof(SpriteRenderer));
            var separatorSpriteRenderer = separator.GetComponent<SpriteRenderer>();
            separatorSpriteRenderer.sprite = separatorSprite;
            separatorSpriteRenderer.sortingLayerID = GetComponent<SpriteRenderer>().sortingLayerID;
            separator.transform.parent = separatorsContainer.transform;
            // Separator i sits right after segment i, at x = w*(i+1) + i, which is 6, 13, 20 and
            // 27 in the example. The whole vector, z included, is divided by 32, so z ends at -1.
            separator.transform.localPosition = new Vector3(filledAreaOffset.x + (barWidth - numOfSeparators) / (float)maxHP * (i + 1) + i, filledAreaOffset.y, -32f) / 32f;
        }

        // remove all fillers
        foreach (Transform t in fillersContainer.transform)
        {
            Destroy(t.gameObject);
        }
        // add new fillers
        for (int i = 0; i < currentHP; ++i)
        {
            var filler = new GameObject("fller_" + i, typeof(SpriteRenderer));
            var fillerSpriteRenderer = filler.GetComponent<SpriteRenderer>();
            fillerSpriteRenderer.sprite = fillerSprite;
            fillerSpriteRenderer.sortingLayerID = GetComponent<SpriteRenderer>().sortingLayerID;
            filler.transform.parent = fillersContainer.transform;

            // Filler i starts at w*i + i (0, 7, 14 and so on in the example) and has an x scale of
            // w.
            filler.transform.localPosition = new Vector3(filledAreaOffset.x + (barWidth - numOfSeparators) / (float)maxHP * i + i, filledAreaOffset.y, -32f) / 32f;
            filler.transform.localScale = new Vector3((barWidth - numOfSeparators) / (float)maxHP, 1, 1);
        }
    }
}
