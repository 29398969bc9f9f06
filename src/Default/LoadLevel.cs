/*
 * Shows a persistent loading screen while a scene loads asynchronously, and fills a progress bar
 * from the load operation. Show finds an existing LoadLevel in the scene or instantiates one from
 * Resources, keeps it across scene changes, then activates it and starts the load coroutine on it.
 * The screen stays up after loading finishes until Hide is called, which sends an analytics event
 * for one scene and deactivates the object.
 */
using System;
using System.Collections;
using DG.Tweening;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dordevel;
using Data;
using Default.Utils;

namespace Default
{
    public class LoadLevel : MonoBehaviour
    {
        [SerializeField] private SlicedProgressBar loadingBar;

        private static LoadLevel instance;

        private AsyncOperation loading;
        private float _lastTime;

        private void RotateCircle()
        {
            _lastTime = Time.realtimeSinceStartup;
        }

        private DateTime loadStarted;

        private static void Init()
        {
            if (instance != null)
            {
                return;
            }

            instance = FindObjectOfType<LoadLevel>();
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<LoadLevel>("LoadLevel"));
            }
            // Needed because the loading coroutine runs on this object and must outlive the scene
            // it replaces.
            DontDestroyOnLoad(instance.gameObject);
        }

        public static void Show(string sceneName)
        {
            Init();
            instance.LoadScene(sceneName);
        }

        public static void Hide()
        {
            if (instance != null)
            {
                instance.SceneLoaded();
            }
        }

        private void LoadScene(string sceneName)
        {
            loadStarted = DateTime.Now;
            gameObject.SetActive(true);
            // Kills every running tween without completing it, so none keeps running into the
            // scene change.
            DOTween.KillAll(false);
            _lastTime = Time.realtimeSinceStartup;
            StartCoroutine(LoadCoroutine(sceneName));
        }

        IEnumerator LoadCoroutine(string sceneName)
        {
            loading = SceneManager.LoadSceneAsync(sceneName);
            yield return ProgressCoroutine();
        }

        IEnumerator ProgressCoroutine()
        {
            while (!loading.isDone)
            {
                // Unity reports at most 0.9 until the scene activates, and dividing by 0.9 maps
                // that to a full bar. Example: a progress of 0.45 shows 0.45, while 0.9 shows 1.0.
                if (loading.progress >= 0.9f)
                {
                    loadingBar.fillAmount = loading.progress / 0.9f;
                }
                else
                {
                    loadingBar.fillAmount = loading.progress;
                }

                yield return null;
            }

            yield return loading;
        }

        /// <summary>
        /// load_time runs from loadStarted in LoadScene to the Hide call, not just to the end of
        /// the async load.
        /// </summary>
        private void OnLevelLoaded()
        {
            if (SceneManager.GetActiveScene().name == "FirstLevel")
            {
                Amplitude.Instance.logEvent("battle_started", new System.Collections.Generic.Dictionary<string, object>
                {
                    {"load_time", (float) (DateTime.Now - loadStarted).TotalSeconds},
                    {"map", Data.MapList.GetMap(LoadParams.MapId).Name}
                });
            }
        }

        private void SceneLoaded()
        {
            OnLevelLoaded();
            gameObject.SetActive(false);
        }
    }
}
