/*
 * Controls all renderers under the unit: Show and Hide enable or disable them, and SetInvisible
 * sets the _Alpha float on every material to 0.5 or 1. Each public method runs Init on first use;
 * Init collects the renderers once, so renderers added afterwards are not affected.
 */
using UnityEngine;

namespace Game.Unit
{
    public class UnitRenderer : MonoBehaviour
    {
        private const float hideAlpha = 0.5f;

        private Renderer[] renderers;

        private bool visible;

        private bool initialized;

        public void Init()
        {
            renderers = GetComponentsInChildren<Renderer>();
            visible = true;
            initialized = true;
        }

        public void Show()
        {
            if (!initialized)
                Init();

            if (visible)
                return;

            for (int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = true;
            visible = true;
        }

        public void Hide(float delay = 0)
        {
            if (!initialized)
                Init();

            if (!visible)
                return;

            visible = false;

            HideDelayed();
        }

        private void HideDelayed()
        {
            if (visible) 
                return;

            for (int i = 0; i < renderers.Length; i++)
                renderers[i].enabled = false;
        }

        public void SetInvisible(bool state)
        {
            if (!initialized)
                Init();

            // Reading Renderer.materials gives per-renderer material instances, so the alpha
            // change affects only this unit.
            for (int i = 0; i < renderers.Length; i++)
                for (int j = 0; j < renderers[i].materials.Length; j++)
                    renderers[i].materials[j].SetFloat("_Alpha", state ? hideAlpha : 1);
        }
    }
}
