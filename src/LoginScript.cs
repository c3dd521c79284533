/*
 * Login scene that goes straight to "main" when a cookie is stored; otherwise it offers
 * phone/password login, QQ and WeChat login, and a guest mode, and it checks for a forced update.
 * QQ goes through Authorize and OnAuthResultHandler, and WeChat through GetUserInfo and
 * OnGetUserInfoResultHandler; each handler starts a coroutine that posts the platform id to the
 * server. Every login coroutine shows loadingView during the request and shows an error view on a
 * network failure. On success it saves the session and profile into PlayerPrefs before loading
 * "main".
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using LitJson;
using cn.sharesdk.unity3d;

public class LoginScript : MonoBehaviour
{
	public ShareSDK ssdk;
	public InputField username;
	public InputField password;
	public GameObject loginFailure;
	public GameObject loginFailureWechat;
	public GameObject loginFailureQQ;
	public GameObject loadingView;
	public GameObject loginThirdError;
	public GameObject loginError;
	private GameObject wechatBtn;
	private AudioSource music;
	public GameObject checkAlertView;

	void Start ()
	{
		ssdk = gameObject.GetComponent<ShareSDK>();
		// Results of Authorize and GetUserInfo arrive only through these handlers, so they are set
		// before any button can start a login.
		ssdk.authHandler = OnAuthResultHandler;
		ssdk.showUserHandler = OnGetUserInfoResultHandler;
		loginFailure.SetActive(false);
		loginFailureWechat.SetActive(false);
		loginFailureQQ.SetActive(false);
		loadingView.SetActive(false);
		loginThirdError.SetActive(false);
		loginError.SetActive(false);
		checkAlertView.SetActive(false);
		music=this.GetComponent<AudioSource>();
		// Any stored cookie counts as logged in, including the "free" value that freeLogin sets.
		if (PlayerPrefs.GetString(Global.cookie).Length != 0) {
			SceneManager.LoadScene("main");
		}
		wechatBtn = GameObject.Find("wechatBtn");
		// The WeChat button is hidden unless the SDK reports a valid WeChat client.
		wechatBtn.SetActive(ssdk.IsClientValid(PlatformType.WeChat));

		StartCoroutine (checkVersion ());
	}

	public void qqGetInfo ()
	{
		print ("******************************************************   zendenix qqGetInfo");
		print (ssdk == null);
		ssdk.Authorize(PlatformType.QQ);
	}

	public void wechatGetInfo ()
	{
		print ("******************************************************   zendenix wechatGetInfo");
		// Clears any earlier WeChat authorization before asking for user info; the result comes
		// back in OnGetUserInfoResultHandler.
		ssdk.CancelAuthorize (PlatformType.WeChat);
		ssdk.GetUserInfo(PlatformType.WeChat);
	}

	void OnAuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		if (state == ResponseState.Success)
		{
			print ("authorize success !" + "Platform :" + type);
			// Reads QQ authorization data whatever platform the callback reports; its userID is
			// posted as open_id.
			Hashtable qqHashtable = ssdk.GetAuthInfo(PlatformType.QQ);
			//开始获取openid
			StartCoroutine(IPostDataLoginQQOpenID(qqHashtable["userID"].ToString()));
			print ("share result :");
			print (MiniJSON.jsonEncode(qqHashtable));
		}
		else if (state == ResponseState.Fail)
		{
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			// Failure and cancellation both show the same third-party error view.
			loginThirdError.SetActive(true);
		}
		else if (state == ResponseState.Cancel)
		{
			print ("cancel !");
			loginThirdError.SetActive(true);
		}
	}

	void OnGetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
	{
		print ("******************************************************   zendenix OnGetUserInfoResultHandler");
		if (state == ResponseState.Success)
		{
			print ("get user info result :");
			print (">>>>>>>>>>>>>>>>>>>>>" + MiniJSON.jsonEncode(result));
			// The unionid field of the user info is posted as union_id.
			StartCoroutine(IPostDataLoginWechatUnionID(result["unionid"].ToString()));
            print ("Get userInfo success !" + "Platform :" + type);
		}
		else if (state == ResponseState.Fail)
		{
			print ("fail! throwable stack = " + result ["stack"] + "; error msg = " + result ["msg"]);
			loginThirdError.SetActive(true);
		}
		else if (state == ResponseState.Cancel)
		{
			print ("cancel !");
			loginThirdError.SetActive(true);
		}
	}

	IEnumerator IPostDataLoginWechatUnionID(string unionid)
	{
		loadingView.SetActive(true);
		string data = "union_id=" + unionid;
		byte[] bs = Encoding.UTF8.GetBytes(data);
		Dictionary<string, string> headers = new Dictionary<string, string> () ;
		headers.Add ("Cookie", string.Empty);
		// Passing a body makes WWW send a POST; the Cookie header is added with an empty value.
		WWW www = new WWW(Global.login_wechat_url, bs, headers);
		yield return www;

		loadingView.SetActive(false);
		// A network error shows loginError; an empty body only hides the loading view and shows
		// nothing else.
		if (www.error != null) {
			Debug.Log ("error: " + www.error);
			loginError.SetActive(true);
			yield break;
		}
		if (www.text.Length != 0) {
			Debug.Log ("############## text: " + www.text);
			JsonData jd = JsonMapper.ToObject(www.text);
			string msg = jd ["msg"].ToString ();
			Debug.Log ("############## msg: " + msg);
			// The social login endpoints report success with msg "ok", while the phone login
			// checks code "200".
			if (msg.Equals("ok")) {
				// The session is stored through Global.saveSession from the response before the
				// profile fields are saved.
				Global.saveSession(www);

				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();

				PlayerPrefs.SetString(Global.avatar, avatar);
				PlayerPrefs.SetString(Global.nickname, nickname);
				PlayerPrefs.SetString(Global.gold, gold);
				PlayerPrefs.SetString(Global.treasure_num, treasure_num);

				SceneManager.LoadScene("main");
			} else {
				// On failure the data field holds the message; it is logged before the WeChat
				// failure view is shown.
				string content = jd ["data"].ToString ();
				print ("登录失败: " + content);
				loginFailureWechat.SetActive(true);
			}
		}
	}
	IEnumerator IPostDataLoginQQOpenID(string openid)
	{
		loadingView.SetActive(true);
		string data = "open_id=" + openid;
		print ("dataaaaa: " + data);
		byte[] bs = Encoding.UTF8.GetBytes(data);
		Dictionary<string, string> headers = new Dictionary<string, string> () ;
		headers.Add ("Cookie", string.Empty);
		WWW www = new WWW(Global.login_qq_url, bs, headers);
		yield return www;

		loadingView.SetActive(false);
		if (www.error != null) {
			Debug.Log ("error: " + www.error);
			loginError.SetActive(true);
			yield break;
		}
		if (www.text.Length != 0) {
			Debug.Log ("############## text: " + www.text);
			JsonData jd = JsonMapper.ToObject(www.text);
			string msg = jd ["msg"].ToString ();
			Debug.Log ("############## msg: " + msg);
			if (msg.Equals("ok")) {
				Global.saveSession(www);

				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();

				PlayerPrefs.SetString(Global.avatar, avatar);
				PlayerPrefs.SetString(Global.nickname, nickname);
				PlayerPrefs.SetString(Global.gold, gold);
				PlayerPrefs.SetString(Global.treasure_num, treasure_num);

				SceneManager.LoadScene("main");
			} else {
				string content = jd ["data"].ToString ();
				print ("登录失败: " + content);
				loginFailureQQ.SetActive(true);
			}
		}
	}

	public void loginButtonDidClick ()
	{
		music.Play();
		// The click sound plays even when an empty field makes the click do nothing.
		if (username.text.Length == 0 || password.text.Length == 0) {
			return;
		}
		StartCoroutine (IPostData ());
	}

	IEnumerator IPostData() {
		Debug.Log (Global.login_phone_url);
		loadingView.SetActive(true);
		// Both fields are URL-escaped so they form a valid form-encoded body.
		string data = "username=" + WWW.EscapeURL(username.text) + "&password=" + WWW.EscapeURL(password.text);
		Debug.Log ("data: username=" + username.text);
		byte[] bs = Encoding.UTF8.GetBytes(data);
		Dictionary<string, string> headers = new Dictionary<string, string> () ;
		headers.Add ("Cookie", string.Empty);
		WWW www = new WWW(Global.login_phone_url, bs, headers);
		yield return www;
		loadingView.SetActive(false);
		if (www.error != null) {
			Debug.Log ("error: " + www.error);
			loginError.SetActive(true);
			yield break;
		}
		if (www.text.Length != 0) {
			Debug.Log ("text: " + www.text);
			JsonData jd = JsonMapper.ToObject (www.text);
			string code = jd ["code"].ToString ();
			if (code == "200") {
				Global.saveSession(www);

				string avatar = jd["data"]["userInfo"]["avatar"].ToString();
				string nickname = jd["data"]["userInfo"]["nickname"].ToString();
				string gold = jd["data"]["userInfo"]["gold"].ToString();
				string treasure_num = jd["data"]["userInfo"]["treasure_num"].ToString();
				// Only the phone login stores masonry; the social logins leave it unset.
				string masonry = jd["data"]["userInfo"]["masonry"].ToString();

				PlayerPrefs.SetString(Global.avatar, avatar);
				PlayerPrefs.SetString(Global.nickname, nickname);
				PlayerPrefs.SetString(Global.gold, gold);
				PlayerPrefs.SetString(Global.treasure_num, treasure_num);
				PlayerPrefs.SetString(Global.masonry, masonry);

				SceneManager.LoadScene("main");
			} else {
				// Phone login failures carry their message under data.content.
				string content = jd ["data"]["content"].ToString ();
				Debug.Log ("登录失败: " + content);
				loginFailure.SetActive(true);
			}
		}
	}

	public void freeLogin ()
	{
		// "free" marks guest mode: MainScript disables its feature buttons for it, and Start here
		// skips the login next time.
		PlayerPrefs.SetString(Global.cookie, "free");
		SceneManager.LoadScene("main");
	}

	public void closeLoginFailure() {
		music.Play();
	}

	public IEnumerator checkVersion() {
		// Sends the local version as a query parameter. A must_update of true shows
		// checkAlertView; network errors and codes other than "200" are ignored.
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
