using UnityEngine;
using UnityEngine.SceneManagement;

public class getFailureAlert : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}
	public void back()
	{
		SceneManager.LoadScene ("main");
	}
	/// <summary>
	/// This only hides the alert, while back leaves for main.
	/// </summary>
	public void go()
	{
		this.gameObject.SetActive (false);
	}
}
