using UnityEngine;
using UnityEngine.UI;

public class ButtonAudio : MonoBehaviour
{
    private AudioSource audioSource;
    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void playAudio()
    {
        // A tap while the clip plays is ignored instead of restarting it.
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
