using UnityEngine;
using UnityEngine.UI;

namespace Dordevel
{
    /// <summary>
    /// Shows the localized string of ID in the Text on the same object.
    /// </summary>
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField] private string id;

        public string ID
        {
            get => id;
            set
            {
                id = value;
                Refresh();
            }
        }

        private void OnEnable()
        {
            Refresh();
        }

        private void Refresh()
        {
            var text = GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(id))
                text.text = id.s();
        }
    }
}
