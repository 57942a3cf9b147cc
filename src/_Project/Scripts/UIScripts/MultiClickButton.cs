/*
 * Routes pointer clicks on a UI object to separate left, right and middle UnityEvents plus two
 * catch-all events, and plays a shared click sound only when something is listening. Listeners
 * come from the inspector or from the Add methods. The Add methods also bump per-event counters,
 * because UnityEvent only reports persistent listener counts, and the RemoveAll methods reset
 * those counters. OnPointerClick is the single entry point. It ignores clicks while the sibling
 * Button is not interactable, fires the event-data event, then the per-button event and the
 * any-click event, and finally decides on the sound.
 */
using System;
using _Project.Scripts.SoundScripts.Effects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace _Project.Scripts.UIScripts
{
    public class MultiClickButton : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Found by scene search in Awake. OnPointerClick calls Play on it whenever the click has
        /// listeners, so scenes using this button need a ButtonClickSoundEffectPlayer present.
        /// </summary>
        private ButtonClickSoundEffectPlayer clickSoundEffectPlayer;
        private Button buttonBf;

        /// <summary>
        /// Caches the Button on the same GameObject; the assignment inside the conditional stores
        /// the lookup, so GetComponent runs only until a Button is found.
        /// </summary>
        public Button UnityButton => buttonBf == null ? buttonBf = GetComponent<Button>() : buttonBf;
        
        [SerializeField]
        private UnityEvent onLeftClick = new UnityEvent();
        [SerializeField]
        private UnityEvent onRightClick = new UnityEvent();
        [SerializeField]
        private UnityEvent onMiddleClick = new UnityEvent();

        [SerializeField]
        private UnityEvent<PointerEventData.InputButton> onAnyClick =
            new UnityEvent<PointerEventData.InputButton>();
        [SerializeField]
        private UnityEvent<PointerEventData> onAnyClickWithEventData = new UnityEvent<PointerEventData>();

        /// <summary>
        /// Counts of listeners added through code, since UnityEvent exposes only
        /// GetPersistentEventCount; they rise on each Add call and return to 0 in the RemoveAll
        /// methods.
        /// </summary>
        private int nonPersistentLeftClickListeners;
        private int nonPersistentRightClickListeners;
        private int nonPersistentMiddleClickListeners;
        private int nonPersistentAnyClickListeners;

        private int nonPersistentAnyClickWithEventDataListeners;

        private void Awake()
        {
            clickSoundEffectPlayer = FindObjectOfType<ButtonClickSoundEffectPlayer>();
        }

        /// <summary>
        /// Only Left, Right and Middle are accepted; any other InputButton throws before a counter
        /// changes.
        /// </summary>
        public void AddListener(PointerEventData.InputButton button, UnityAction action)
        {
            switch (button)
            {
                case PointerEventData.InputButton.Left:
                    nonPersistentLeftClickListeners++;
                    onLeftClick.AddListener(action);
                    break;
                case PointerEventData.InputButton.Right:
                    nonPersistentRightClickListeners++;
                    onRightClick.AddListener(action);
                    break;
                case PointerEventData.InputButton.Middle:
                    nonPersistentMiddleClickListeners++;
                    onMiddleClick.AddListener(action);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(button), button, null);
            }
        }

        public void AddAnyClickListener(UnityAction<PointerEventData.InputButton> action)
        {
            nonPersistentAnyClickListeners++;
            onAnyClick.AddListener(action);
        }

        public void AddAnyClickListenerWithEventData(UnityAction<PointerEventData> action)
        {
            nonPersistentAnyClickWithEventDataListeners++;
            onAnyClickWithEventData.AddListener(action);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A non-interactable Button swallows the click completely: no event fires and no sound
            // plays.
            if (!UnityButton.interactable)
            {
                return;
            }

            // Sound is wanted if either catch-all event has any listener, persistent or runtime;
            // the switch below adds the pressed button's own event. Example: a right click on a
            // button with only a left-click listener plays no sound.
            var play = nonPersistentAnyClickListeners > 0 || onAnyClick?.GetPersistentEventCount() > 0 ||
                       nonPersistentAnyClickWithEventDataListeners > 0 ||
                       onAnyClickWithEventData?.GetPersistentEventCount() > 0;

            // Event-data listeners always run first, before the per-button event and the any-click
            // event.
            onAnyClickWithEventData?.Invoke(eventData);

            switch (eventData.button)
            {
                case PointerEventData.InputButton.Left:
                    onLeftClick?.Invoke();
                    onAnyClick?.Invoke(PointerEventData.InputButton.Left);

                    if (nonPersistentLeftClickListeners > 0 || onLeftClick?.GetPersistentEventCount() > 0)
                    {
                        play = true;
                    }

                    break;
                case PointerEventData.InputButton.Right:
                    onRightClick?.Invoke();
                    onAnyClick?.Invoke(PointerEventData.InputButton.Right);

                    if (nonPersistentRightClickListeners > 0 || onRightClick?.GetPersistentEventCount() > 0)
                    {
                        play = true;
                    }

                    break;
                case PointerEventData.InputButton.Middle:
                    onMiddleClick?.Invoke();
                    onAnyClick?.Invoke(PointerEventData.InputButton.Middle);

                    if (nonPersistentMiddleClickListeners > 0 || onMiddleClick?.GetPersistentEventCount() > 0)
                    {
                        play = true;
                    }
                    break;
                default:
                    // Reached only for an InputButton outside Left, Right and Middle, after the
                    // event-data listeners have already run.
                    throw new ArgumentOutOfRangeException();
            }

            if (play)
            {
                clickSoundEffectPlayer.Play();
            }
        }

        /// <summary>
        /// UnityEvent.RemoveAllListeners drops only runtime listeners, so inspector-assigned ones
        /// stay and still trigger the sound through GetPersistentEventCount.
        /// </summary>
        public void RemoveAllAnyClickListeners()
        {
            nonPersistentAnyClickListeners = 0;
            onAnyClick.RemoveAllListeners();
        }

        public void RemoveAllAnyClickListenersWithEventData()
        {
            nonPersistentAnyClickWithEventDataListeners = 0;
            onAnyClickWithEventData.RemoveAllListeners();
        }

        /// <summary>
        /// Same reset for one button's event; an unsupported button throws.
        /// </summary>
        public void RemoveAllClickListeners(PointerEventData.InputButton button)
        {
            switch (button)
            {
                case PointerEventData.InputButton.Left:
                    nonPersistentLeftClickListeners = 0;
                    onLeftClick.RemoveAllListeners();
                    break;
                case PointerEventData.InputButton.Right:
                    nonPersistentRightClickListeners = 0;
                    onRightClick.RemoveAllListeners();
                    break;
                case PointerEventData.InputButton.Middle:
                    nonPersistentMiddleClickListeners = 0;
                    onMiddleClick.RemoveAllListeners();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(button), button, null);
            }
        }
    }
}
