using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Dordevel.UI
{
    /// <summary>
    /// Finds screens for the ScreenController: in the loaded scene, or else instantiated from the
    /// prefab Resources/[resourcesPath]/[type name]. Every screen it hands out is inited once.
    /// </summary>
    public class ScreenLocator
    {
        private readonly string _resourcesPath;

        /// <summary>
        /// Screens handed out since the last scene load, hidden ones included
        /// </summary>
        private readonly List<AbstractScreen> _screens = new List<AbstractScreen>();

        public ScreenLocator(string resourcesPath)
        {
            _resourcesPath = resourcesPath;
        }

        public IScreen FindScreenOfType<T>() where T : IScreen
        {
            return FindScreenOfType(typeof(T));
        }

        public IScreen FindScreenOfType(Type type)
        {
            if (type == null) return null;

            AbstractScreen screen = _screens.Find(s => s != null && s.GetType() == type);
            if (screen != null) return screen;

            // Inactive ones too: ScreenController hides the scene's screens before asking for them.
            screen = Array.Find(Object.FindObjectsOfType<AbstractScreen>(true), s => s.GetType() == type);
            if (screen == null)
            {
                GameObject prefab = Resources.Load<GameObject>(_resourcesPath + "/" + type.Name);
                AbstractScreen prefabScreen = prefab != null ? prefab.GetComponent<AbstractScreen>() : null;
                if (prefabScreen == null || prefabScreen.GetType() != type)
                {
                    Debug.LogError("Unable to find screen " + type.Name);
                    return null;
                }
                screen = Object.Instantiate(prefabScreen);
            }

            _screens.Add(screen);
            screen.Init();
            return screen;
        }

        public bool HasScreenInList(AbstractScreen screen)
        {
            return _screens.Contains(screen);
        }

        /// <summary>
        /// The screens went with the previous scene
        /// </summary>
        public void ResetCreated()
        {
            _screens.Clear();
        }
    }
}
