/*
 * Shows the rewards of the box opened in the previous scene. Start reads the openBox_* PlayerPrefs
 * values, starts downloads for the sprite and ball icons, writes the ball and money amounts, and
 * uses the box type to choose the background and the movie. PlayBoxMovie then plays that movie,
 * starts the audio, shows the three hidden cards and calls move, which slides them into place. The
 * back button becomes interactable once the money card's tween completes.
 */
using System.Collections;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OpenBoxController : MonoBehaviour
{
    public GameObject spriteCard;
    public GameObject ballCard;
    public GameObject moneyCard;
    public GameObject spriteIcon;
    public GameObject ballIcon;
    public GameObject ballLabel;
    public GameObject moneyLabel;
    public GameObject bg;
    public AudioSource audioSource;
    public GameObject backButton;

    public Sprite[] bgs;
    public string[] movies;
    private string movieName;

    // Use this for initialization
    void Start()
    {
        spriteCard.SetActive(false);
        moneyCard.SetActive(false);
        ballCard.SetActive(false);
        StartCoroutine(IGetTexture(spriteIcon, PlayerPrefs.GetString(Global.openBox_spriteIcon)));
        StartCoroutine(IGetTexture(ballIcon, PlayerPrefs.GetString(Global.openBox_spriteBallIcon)));
        ballLabel.GetComponent<Text>().text = "x" + PlayerPrefs.GetString(Global.openBox_spriteBallCount);
        moneyLabel.GetComponent<Text>().text = "x" + PlayerPrefs.GetString(Global.openBox_money);

        // The type is 1-based: "2" picks bgs[1] and movies[1] plus ".mp4". It must parse as an
        // integer from 1 to the array lengths, or Parse or the indexing throws.
        var index = int.Parse(PlayerPrefs.GetString(Global.openBox_type));
        bg.GetComponent<Image>().sprite = bgs[index - 1];
        movieName = movies[index - 1] + ".mp4";
        StartCoroutine(PlayBoxMovie());
    }

    IEnumerator PlayBoxMovie()
    {
        Handheld.PlayFullScreenMovie(movieName, Color.clear, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        audioSource.Play();
        spriteCard.SetActive(true);
        moneyCard.SetActive(true);
        ballCard.SetActive(true);
        move();
    }

    void move()
    {
        var tween = spriteCard.transform.DOLocalMoveY(180, 1.5f, true);
        var ballTween = ballCard.transform.DOLocalMove(new Vector3(-140, -180), 1.5f, true);
        var moneyTween = moneyCard.transform.DOLocalMove(new Vector3(150, -180), 1.5f, true);
        tween.SetEase(Ease.InElastic);
        ballTween.SetEase(Ease.InElastic);
        moneyTween.SetEase(Ease.InElastic);
        // All three tweens start together with the same 1.5-second duration, so completion of the
        // money tween marks the end of the animation.
        moneyTween.onComplete = () =>
        {
            backButton.GetComponent<Button>().interactable = true;
        };

    }

    IEnumerator IGetTexture(GameObject item, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if ((www.error == null) && (www.progress >= 1))
        {
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2());
            item.transform.GetComponent<Image>().sprite = img;
        }
    }
}
