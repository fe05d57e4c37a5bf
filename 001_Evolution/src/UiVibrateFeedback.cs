/*
 * Calls Vibrate at the moment TriggerOn selects. It reuses the TriggerSoundOn values that
 * UiPlaySound uses for pointer and lifecycle events.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evolution
{
    public class UiVibrateFeedback : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler
    {

        /// <summary>
        /// TriggerSoundOn.OnEnable has no handler in this class, so choosing it never calls
        /// Vibrate.
        /// </summary>
        public TriggerSoundOn TriggerOn = TriggerSoundOn.OnClick;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            if (TriggerOn == TriggerSoundOn.OnClick)
                Vibrate();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (TriggerOn == TriggerSoundOn.OnDown)
                Vibrate();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (TriggerOn == TriggerSoundOn.OnRelease)
                Vibrate();
        }


        /// <summary>
        /// Awake and Start fire once per component, while OnDisable can fire on every deactivation.
        /// </summary>
        void Awake()
        {
            if (TriggerOn == TriggerSoundOn.OnAwake)
                Vibrate();
        }

        void Start()
        {
            if (TriggerOn == TriggerSoundOn.OnStart)
                Vibrate();
        }

        private void OnDisable()
        {
            if (TriggerOn == TriggerSoundOn.OnDisable)
                Vibrate();
        }

        private void OnDestroy()
        {
            if (TriggerOn == TriggerSoundOn.OnDestroy)
                Vibrate();
        }

        void Vibrate()
        {
        }
    }
}
