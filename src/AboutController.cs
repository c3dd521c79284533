/*
 * Shows the sprites in imgs one at a time on content's Image. It starts with the first sprite and
 * advances on each next() call.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AboutController : MonoBehaviour
{

    public GameObject content;
    public Sprite[] imgs;
    private int index;
    // Use this for initialization
    void Start()
    {
        Sprite img = imgs[index];
        content.transform.GetComponent<Image>().sprite = img;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void next()
    {
        index++;
        // With three sprites, index runs 0, 1, 2, 0.
        if (index >= imgs.Length)
        {
            index = 0;
        }
        Sprite img = imgs[index];
        content.transform.GetComponent<Image>().sprite = img;
    }
}
