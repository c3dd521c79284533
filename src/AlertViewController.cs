using UnityEngine;
using UnityEngine.UI;

public class AlertViewController : MonoBehaviour
{
    public GameObject okButton;
    public GameObject msgLabel;
    public GameObject titleLabel;
    public string msg;
    public string title;

    // Use this for initialization
    void Start()
    {
        // Texts are copied once in Start, so later changes to msg or title are not shown.
        msgLabel.GetComponent<Text>().text = msg;
        titleLabel.GetComponent<Text>().text = title;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void close()
    {
        gameObject.SetActive(false);
    }
}
