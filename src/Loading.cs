/*
 * Runs in LoadingScene: starts loading the scene named in Global's loadName in the background and
 * shows a random line from msg meanwhile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour
{

	private AsyncOperation async = null;

	public GameObject titleLabel;

	public string[] msg;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(loadScene());

		// msg needs at least one entry, since the index runs from 0 up to but not including its
		// length.
		titleLabel.GetComponent<Text>().text = msg[Random.Range(0, msg.Length)];
	}

	IEnumerator loadScene()
	{
		async = SceneManager.LoadSceneAsync(Global.GetInstance().loadName);
		//场景加载完成之前，不会执行下面代码
		yield return async;
	}
}
