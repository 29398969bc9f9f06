/*
 * Respawn slot for one pickup. Init subscribes to the pickup's OnCollect and either shows the
 * pickup at once (firstRespTime of zero or less) or hides it until firstRespTime has passed. After
 * each collection the pickup stays hidden, and a coroutine shows it again after respDelay seconds.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class CollectablePlace : MonoBehaviour
    {
        [SerializeField]
        private float respDelay;
        [SerializeField]
        private float firstRespTime;
        [SerializeField]
        public CollectableObject Object;

        private Coroutine respCoroutine;
        private bool initialized;

        public void Init()
        {
            // Repeat calls do nothing, so the OnCollect listener is added only once.
            if (initialized) return;

            Object.OnCollect.AddListener(OnCollect);

            if (respCoroutine != null) StopCoroutine(respCoroutine);

            if (firstRespTime <= 0) Object.Show();
            else
            {
                Object.Hide();
                StartRespTimer(firstRespTime);
            }
            initialized = true;
        }

        private void StartRespTimer(float delay)
        {
            // Only one timer runs at a time, so starting a new one cancels any pending respawn.
            if (respCoroutine != null) StopCoroutine(respCoroutine);
            respCoroutine = StartCoroutine(RespCoroutine(delay));
        }

        private IEnumerator RespCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            Resp();
        }

        private void Resp()
        {
            Object.Show();
        }

        private void OnCollect(CollectableObject obj, Unit.UnitObject unit)
        {
            // Events carrying any pickup other than this slot's Object are ignored.
            if (obj != Object) return;

            Object.Hide();
            StartRespTimer(respDelay);
        }
    }
}
