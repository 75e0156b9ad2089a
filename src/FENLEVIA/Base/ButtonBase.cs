/*
 * Tracks a button's press so it can shrink a graphic while held and play a click sound only on a
 * real click. Pointer down starts the press. Leaving and re-entering the button while held turns
 * the pending click sound off and on. Pointer up restores the graphic and plays the sound if it is
 * still pending.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using FENLEVIA.Util;

namespace FENLEVIA.Base
{
    /// <summary>
    /// create because can't getcomponent to detect button pressed state
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonBase : MPObject,
        IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        /// <summary>
        /// Graphic scaled to 0.8 on press and back to 1 on release; it must be assigned whenever
        /// isButtonAnimation is true.
        /// </summary>
        [SerializeField]
        protected Transform graphicTrs;
        [SerializeField]
        protected bool isButtonAnimation = true;

        /// <summary>
        /// Set only by down and up; enter and exit ignore pointers that did not press this button.
        /// </summary>
        bool isPressed;
        bool isPlayButtonClickSound;
        protected Button button;

        void Awake()
        {
            button = GetComponent<Button>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Presses on a non-interactable button are ignored entirely, with no scale change or
            // sound.
            if (!button.interactable)
            {
                return;
            }
            isPressed = true;
            isPlayButtonClickSound = true;

            if (isButtonAnimation)
            {
                PlayButtonAni(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!button.interactable)
            {
                return;
            }
            isPressed = false;
            if (isButtonAnimation)
            {
                PlayButtonAni(false);
            }

            // The click sound plays on release over the button, not on press, with a delay of 0.
            if (isPlayButtonClickSound)
                Singleton<SoundManager>.Instance.PlayEffect(EffectSound.ButtonClick, 0f);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!isPressed)
                return;

            isPlayButtonClickSound = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!isPressed)
                return;

            // Dragging off while held cancels the sound, so releasing outside the button plays
            // nothing.
            isPlayButtonClickSound = false;
        }

        void PlayButtonAni(bool isDown)
        {
            if (isDown)
            {
                graphicTrs.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
            else
            {
                graphicTrs.localScale = Vector3.one;
            }
        }
    }
}
