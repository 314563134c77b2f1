/*
 * Loads the serialized scene in the background with activation held back. Once loading finishes
 * and minTimeToAnimate has run out, it stops the progress animation. ActivateScene then hides the
 * progress element and releases the scene, either at once or after external code sets startFade
 * and a short image fade starts.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NextSceneLoader : MonoBehaviour {
	[SerializeField]
	string _sceneToLoad;
	[SerializeField]
	Image _imageToFade;

	[HideInInspector]
	public bool needToFadeOutScene;
	[HideInInspector]
	public bool startFade;
	[HideInInspector]
	public bool nextSceneLoaded;
	
	public bool framerate60;

	[Space]
	public ProgressElementController progressElement;

	AsyncOperation _sceneLoading;
	bool _readyForStart;

	public float minTimeToAnimate = 1.5f;

	void Awake(){
		if(framerate60){
			Application.targetFrameRate = 60;
		}

		Input.multiTouchEnabled = false;
	}

	void Start () {
		// Activation stays off, so the load pauses near 0.9 progress until ActivateScene or
		// FadeOutAndWait sets it true.
		_sceneLoading = SceneManager.LoadSceneAsync (_sceneToLoad);
		_sceneLoading.allowSceneActivation = false;

		StartCoroutine(LoadSceneWaiter());
	}

	void Update(){
		minTimeToAnimate -= Time.deltaTime;

		// Clearing _readyForStart makes StopAnimation run only once, while the timer keeps
		// counting below zero.
		if(_readyForStart && minTimeToAnimate <= 0f){
			_readyForStart = false;
			progressElement.StopAnimation();
		}
	}

	IEnumerator LoadSceneWaiter(){
		yield return new WaitWhile(()=> _sceneLoading.progress < 0.9f);

		nextSceneLoaded = true;

		_readyForStart = true;
	}

	public void ActivateScene(){
		progressElement.gameObject.SetActive(false);

		if(needToFadeOutScene){
			StartCoroutine(FadeOutAndWait());
		}else{
			_sceneLoading.allowSceneActivation = true;
		}
	}

	IEnumerator FadeOutAndWait(){
		yield return new WaitUntil(()=> startFade);

		MyDebug.LogBlue(Time.realtimeSinceStartup + " Next scene: fade");

		_imageToFade.DOFade(0, 0.2f);

		_sceneLoading.allowSceneActivation = true;
	}

}
