/*
 * Main menu that returns to login when no cookie is stored, then shows the stored nickname and
 * downloads the avatar into icon. A "free" cookie disables the scan, library, shop and box buttons
 * and shows freeText. Like the login scene, it asks the server whether an update is forced.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class MainScript : MonoBehaviour
{
	public GameObject icon;
	public GameObject scanButton;
	public GameObject libraryButton;
	public GameObject boxButton;
	public GameObject shopButton;
	public GameObject freeText;
	public GameObject nameLabel;
	public GameObject titleLabel;
	public GameObject errorAlert;
	public GameObject settingAlert;
	public GameObject checkAlertView;

	void Start ()
	{
		if (PlayerPrefs.GetString(Global.cookie).Length == 0) {
			// logout starts loading the login scene, but the rest of Start still runs this frame
			// with the now empty preferences.
			logout ();
		}
		icon.SetActive (false);
		StartCoroutine (IGetTexture (icon, PlayerPrefs.GetString(Global.avatar)));
		nameLabel.GetComponent<Text>().text = PlayerPrefs.GetString(Global.nickname);
        if (PlayerPrefs.GetString(Global.cookie).Equals("free")) {
			scanButton.GetComponent<Button>().interactable = false;
			libraryButton.GetComponent<Button>().interactable = false;
			shopButton.GetComponent<Button>().interactable = false;
			boxButton.GetComponent<Button>().interactable = false;
			freeText.SetActive (true);
		} else {
			scanButton.GetComponent<Button>().interactable = true;
			libraryButton.GetComponent<Button>().interactable = true;
			shopButton.GetComponent<Button>().interactable = true;
			boxButton.GetComponent<Button>().interactable = true;
			freeText.SetActive (false);
		}
		StartCoroutine (checkVersion ());
	}

	public void logout() {
		// DeleteAll clears every stored key, not only the session.
		PlayerPrefs.DeleteAll();
		SceneManager.LoadScene("login");
	}

	private IEnumerator IGetTexture(GameObject item, string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// The icon stays hidden unless the download finishes without error; the sprite covers the
		// full texture with a bottom-left pivot.
		if (www.error == null && www.progress >= 1) {
			icon.SetActive (true);
			Texture2D texture = www.texture;
			Sprite img = Sprite.Create(texture, new Rect(0,0,texture.width,texture.height) , new Vector2(0,0));
			item.transform.GetComponent<Image>().sprite = img;
		}
	}

	public void noOpen() {
        errorAlert.SetActive(true);
	}

	public void setting() {
        settingAlert.SetActive(true);
    }

	public IEnumerator checkVersion() {
		string url = Global.check_version_url + "?local_version=" + Global.version;
		Debug.Log (url);
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null) {
			Debug.Log ("error: " + www.error);
			yield break;
		}
		if (www.text.Length != 0) {
			Debug.Log ("text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string code = jd ["code"].ToString ();
			if (code == "200") {
				bool must_update = (bool)jd["data"]["must_update"];
				if (must_update) {
					checkAlertView.SetActive(true);
				}
			}
		}
	}
}
