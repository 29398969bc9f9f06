using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dordevel.UI
{
    /// <summary>
    /// Overall state machine, which is showing, hiding and working with all your screens
    /// </summary>

    public class ScreenController : MonoBehaviour
    {
        [Header("Where to find screen prefabs?"), Space]
        public string ResourcesPath = "Screens";

        public bool ExitFromAppAtBackPressed;

        /// <summary>
        /// First screen, you should have only one screen,
        /// which is not a popup!
        /// </summary>
        public string FirstScreen = "Dordevel.UI.MainMenuScreen";

        /// <summary>
        /// Stack of screens
        /// </summary>
        private readonly Stack<IScreen> _screenStack = new Stack<IScreen>();

        /// <summary>
        /// Stack of popups
        /// </summary>
        private readonly Stack<IScreen> _popupStack = new Stack<IScreen>();

        /// <summary>
        /// First abstract screen
        /// </summary>
        private IScreen _firstAbstractScreen;

        /// <summary>
        /// Current screen, which is showing now. 
        /// </summary>
        private IScreen _currentScreen;

        private static ScreenController _instance;

        private ScreenLocator _locator;

        //wait for this activeScene
        private static string _waitForLoadedScene = null;

        private static IScreen _pendingNextScreen;
        private static object[] _pendingArgs;
        private static Type _pendingType;

        /// <summary>
        /// Call this method for getting to another screen!
        /// For example: ScreenController.Show<ExampleOfScreen>();
        /// Pay attention!!! ExampleOfScreen must be one of screens, which are in action right now!!!
        /// </summary>
        public static void Show<T>(object[] args = null, string sceneName = null) where T : IScreen
        {
            if (GetInstance() == null) return;

            GetInstance().Show<T>(GetInstance()._currentScreen, args, sceneName);
        }

        public static void GoBack()
        {
            if (GetInstance() == null) return;

            GetInstance().GoBack(GetInstance()._currentScreen);
        }

        private static ScreenController GetInstance()
        {
            // Falls back to searching the scene when Awake has not run yet, for example when
            // called from another object's Awake.
            return _instance ?? (_instance = FindObjectOfType<ScreenController>());
        }

        private void Awake()
        {
            //singleton
            if (_instance != null)
            {
                // Only this component is destroyed, not its GameObject, so the extra copy's object
                // stays in the scene. Its scene was loaded again, so the kept controller shows the
                // first screen there unless a screen is waiting for this load.
                Destroy(this);
                if (_waitForLoadedScene == null) _instance.Show(null, _instance._locator.FindScreenOfType(Type.GetType(FirstScreen)));
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);

            _locator = new ScreenLocator(ResourcesPath);
            SceneManager.sceneLoaded += OnLevelFinishedLoading;
            
            HideActiveScreens();
            
            //try to get the first screen
            _firstAbstractScreen = _locator.FindScreenOfType(Type.GetType(FirstScreen));

            //if the first screen is null, return error log!!!
            if (_firstAbstractScreen == null)
            {
                Debug.LogError("Unable to find first screen!");
                return;
            }

            Show(null, _firstAbstractScreen);
        }

        private void GoBack(IScreen currentScreen)
        {
            if (_waitForLoadedScene != null) return;

            if (_popupStack.Count > 0)
            {
                //Pop a popup!
                IScreen popup = _popupStack.Pop();

                //Close current popup
                currentScreen.Hide(null);

                //Transfer focus to the next element
                _currentScreen = popup;
            }
            else if (_screenStack.Count > 0)
            {
                //Pop the screen
                IScreen screen = _screenStack.Pop();

                // A popup over a screen hides without rebuilding the screen. A screen instead
                // calls Return on the previous screen once the hide finishes.
                if (currentScreen.IsPopup())
                {
                    currentScreen.Hide(null);
                }
                else
                {
                    currentScreen.Hide(screen.Return);
                }

                //Transfer focus
                _currentScreen = screen;
            }
            else if (ExitFromAppAtBackPressed)
            {
                Application.Quit();
            }
        }

        private void GoToScreenAtCurrentScene(Type type, IScreen currentScreen, object[] args)
        {
            IScreen nextScreen = _locator.FindScreenOfType(type);

            Show(currentScreen, nextScreen, args);
        }
        
        private void Show<T>(IScreen currentScreen, object[] args, string sceneName) where T : IScreen
        {
            if (_waitForLoadedScene != null) return;

            // Showing the type that is already current does nothing, so repeated button presses do
            // not stack duplicates.
            if (_currentScreen != null && _currentScreen.GetType() == typeof(T)) return;
            
            if (sceneName != null && !SceneManager.GetActiveScene().name.Equals(sceneName))
            {
                // Leaving a popup for another scene first hides the screen underneath, and the
                // load starts from that screen's hide callback.
                if (currentScreen is AbstractPopup && _screenStack.Count > 0)
                {
                    IScreen screenBelow = _screenStack.Peek();
                    // The pending state is set before the hide starts, so the back key and further
                    // Show calls wait for the load.
                    _waitForLoadedScene = sceneName;
                    _pendingArgs = args;
                    _pendingType = typeof (T);
                    screenBelow.Hide(() =>
                    {
                        SceneManager.LoadSceneAsync(sceneName);
                    });
                    currentScreen.Hide(null);
                }
                else if(!(currentScreen is AbstractPopup))
                {
                    _waitForLoadedScene = sceneName;
                    _pendingArgs = args;
                    _pendingType = typeof (T);
                    currentScreen.Hide(() =>
                    {
                        SceneManager.LoadSceneAsync(sceneName);
                    });

                }
            }
            else
            {
                IScreen nextScreen = _locator.FindScreenOfType<T>();

                Show(currentScreen, nextScreen, args);
            }
        }

        private void Show(IScreen currentScreen, IScreen nextScreen, object[] args = null)
        {
            if (_waitForLoadedScene != null) return;

            if (nextScreen == null) return;

            if (nextScreen.Equals(_currentScreen)) return;

            if (currentScreen == null)
            {
                _currentScreen = nextScreen;
                nextScreen.Show(args);
                return;
            }

            bool currentIsScreen = !currentScreen.IsPopup() && !currentScreen.IsPanel();
            bool currentIsPopup = currentScreen.IsPopup();
            bool nextIsScreen = !nextScreen.IsPopup() && !nextScreen.IsPanel();
            bool nextIsPopup = nextScreen.IsPopup();

            if (nextIsScreen)
            {
                // A popup over a screen: the popup closes, the screen underneath stays history and
                // hides before the new screen shows, and focus moves to the new screen.
                if (currentIsPopup && _screenStack.Count > 0)
                {
                    IScreen peek = _screenStack.Peek();
                    _currentScreen = nextScreen;
                    currentScreen.Hide(null);
                    peek.Hide(() =>
                    {
                        nextScreen.Show(args);
                    });
                }
                else if (currentIsPopup)
                {
                    _currentScreen = nextScreen;
                    currentScreen.Hide(null);
                    nextScreen.Show(args);
                }
                else if (currentIsScreen)
                {
                    // The outgoing screen becomes history, and focus moves at once, before the
                    // hide animation ends.
                    _screenStack.Push(currentScreen);
                    _currentScreen = nextScreen;
                    currentScreen.Hide(() =>
                    {
                        nextScreen.Show(args);
                    });
                }
            }
            else if(nextIsPopup)
            {
                if (currentIsScreen)
                {
                    // Opening a popup leaves the screen visible underneath. The previous view is
                    // stacked by kind, so GoBack unwinds popups first.
                    _screenStack.Push(currentScreen);
                }
                else if (currentIsPopup)
                {
                    _popupStack.Push(currentScreen);
                }
                _currentScreen = nextScreen;
                nextScreen.Show(args);
            }
            else
            {
                //show without pushing to stack if the next screen is a panel
                nextScreen.Show(args);
            }
        }

        /// <summary>
        /// If we have some active screens on start, all need to be disabled before the first screen is shown
        /// </summary>
        private void HideActiveScreens()
        {
            AbstractScreen[] screens = FindObjectsOfType<AbstractScreen>();
            for (int i = 0; i < screens.Length; i++)
            {
                // Screens the locator already lists are left active. Only screens outside it are
                // disabled.
                if (!_locator.HasScreenInList(screens[i]))
                {
                    screens[i].gameObject.SetActive(false);
                } 
            }
        }

        private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
        {
            // Any scene load clears the history, so back navigation cannot reach screens from the
            // previous scene.
            _screenStack.Clear();
            _popupStack.Clear();

            if (_locator != null)
            {
                _locator.ResetCreated();
            }

            //if this is the scene we waited for
            if (scene.name.Equals(_waitForLoadedScene))
            {
                HideActiveScreens();
                _waitForLoadedScene = null;
                if (_pendingType != null)
                {
                    // null is passed as the current screen, so the pending screen becomes current
                    // without pushing history.
                    GoToScreenAtCurrentScene(_pendingType, null, _pendingArgs);
                }
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (_currentScreen != null)
                {
                    // Back handling goes through the screen's own OnBackPressed, so a screen can
                    // override it, as MainMenuScreen does by quitting.
                    _currentScreen.OnBackPressed();
                }
            }
        }
    }
}
