/*
 * When Escape is released, raises the static OnBackClick event, then sends OnBackClick to the
 * scripts on this GameObject.
 */
using System;
using UnityEngine;

namespace Default.Utils
{
    public class BackTracker : MonoBehaviour
    {
        public static event Action OnBackClick;

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                OnBackClick?.Invoke();
                SendMessage("OnBackClick");
            }
        }
    }
}
