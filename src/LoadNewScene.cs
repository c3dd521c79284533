/*
 * Loads a scene from a UI event, playing the optional click sound and waiting 0.2 seconds first;
 * the async variant stores the target name in the Global instance and opens LoadingScene, where
 * Loading reads it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNewScene : MonoBehaviour
{
	public AudioSource music;
	private string scene;

	public void OnStartGame(string sceneName)
	{
		// Kept in a field because methods called through Invoke take no arguments.
		scene = sceneName;
		if (music != null)
		{
			music.Play();
			Invoke("loadScene", 0.2f);
		}
		else
		{
			loadScene();
		}
	}

	public void OnStartGameAsync(string sceneName)
	{
		scene = sceneName;
		if (music != null)
		{
			music.Play();
			Invoke("loadSceneAsync", 0.2f);
		}
		else
		{
			loadSceneAsync();
		}
	}

	private void loadSceneAsync()
	{
		Global.GetInstance().loadName = scene;
		SceneManager.LoadScene("LoadingScene");
	}

	private void loadScene()
	{
		SceneManager.LoadScene(scene);
	}


}
