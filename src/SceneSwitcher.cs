using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches between the start, levels and main scenes, optionally behind the fade screen, and covers the screen
/// while other work runs: HideAll with the blocking screen (for example while Facebook logs in), HideByLeaves with
/// the curtain of leaves (a level restarting after a win). This object persists across scenes, and it registers
/// itself as the shared instance through Toolbox. The screens are optional; without them only the scenes switch.
/// </summary>
public class SceneSwitcher : MonoBehaviour
{
	public const string startSceneName = "StartScene";
	public const string levelsSceneName = "LevelsScene";
	public const string mainSceneName = "MainScene";

	[SerializeField]
	GameObject _fadeScreen;
	[SerializeField]
	GameObject _hideAllScreen;
	[SerializeField]
	GameObject _leavesScreen;
	[SerializeField]
	float _fadeTime = 0.3f;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		Toolbox.Instance.sceneSwitcher = this;
	}

	public void SwitchToStartScene(bool withFade = false)
	{
		StartCoroutine(SwitchToScene(startSceneName, withFade));
	}

	public void SwitchToLevelsScene(bool withFade = false)
	{
		StartCoroutine(SwitchToScene(levelsSceneName, withFade));
	}

	public void SwitchToMainScene(bool withFade = false)
	{
		StartCoroutine(SwitchToScene(mainSceneName, withFade));
	}

	public void HideAll()
	{
		ShowScreen(_hideAllScreen, true);
	}

	public void UnHideAll()
	{
		ShowScreen(_hideAllScreen, false);
	}

	public void HideByLeaves()
	{
		ShowScreen(_leavesScreen, true);
	}

	public void UnHideByLeaves()
	{
		ShowScreen(_leavesScreen, false);
	}

	/// <summary>
	/// With fade the fade screen covers the old scene for _fadeTime before loading starts, and is taken away once
	/// the new scene has loaded.
	/// </summary>
	IEnumerator SwitchToScene(string sceneName, bool withFade)
	{
		if (withFade)
		{
			ShowScreen(_fadeScreen, true);
			yield return new WaitForSeconds(_fadeTime);
		}
		yield return SceneManager.LoadSceneAsync(sceneName);
		ShowScreen(_fadeScreen, false);
	}

	static void ShowScreen(GameObject screen, bool show)
	{
		if (screen != null)
		{
			screen.SetActive(show);
		}
	}
}
