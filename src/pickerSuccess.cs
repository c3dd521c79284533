/*
 * Shows the reward for a successful catch. Start reads the card image URL that picker saved in
 * PlayerPrefs, downloads it into iconView, and starts a long spin on bgLigth. The key is then
 * deleted so the next visit does not reuse it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class pickerSuccess : MonoBehaviour {

    private string spriteName;
    private string spriteUrl;

    public GameObject iconView;
    public GameObject bgLigth;

    // Use this for initialization
    void Start () {
        spriteUrl = PlayerPrefs.GetString(Global.catch_sprite_url);
        StartCoroutine(IGetTexture());

        startAnim();

        // spriteUrl was already copied into the field, so deleting the key here does not affect
        // the download started above.
        PlayerPrefs.DeleteKey(Global.catch_sprite_url);//用完删除 防止下次加载还是上一次的精灵
    }

    IEnumerator IGetTexture()
    {
        WWW www = new WWW(spriteUrl);
        yield return www;
        if (www.error == null && www.progress >= 1f)
        {
            Texture2D texture = www.texture;
            Sprite img = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
            iconView.GetComponent<Image>().sprite = img;
            iconView.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        }
    }

    // Update is called once per frame
    void Update () {
        
    }

    void startAnim()
    {
        // Rotates 10000 degrees around z over 500 seconds, about 20 degrees per second and nearly
        // 28 full turns. FastBeyond360 lets the tween pass 360 instead of taking the shortest
        // path.
        bgLigth.transform.DOLocalRotate(new Vector3(0f, 0f, 10000f), 500, RotateMode.FastBeyond360).SetEase(Ease.Unset);
    }
}
