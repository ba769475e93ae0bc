/*
 * Drives one menu panel through its Animator's "IsOpen" flag, and lets the panel take clicks only
 * while the animator is in its "Open" state.
 */
using UnityEngine;

namespace Calretro.Game.Gui
{
    public class Menu : MonoBehaviour
    {
        public bool IsOpen
        {
            get { return animator.GetBool("IsOpen"); }
            set { animator.SetBool("IsOpen", value); }
        }
        private Animator animator;
        private CanvasGroup canvasGroup;

        public void Awake()
        {
            animator = GetComponent<Animator>();
            canvasGroup = GetComponent<CanvasGroup>();

            RectTransform rectTransform = GetComponent<RectTransform>();
            // Zero offsets make the panel fill exactly the area its anchors set.
            rectTransform.offsetMin = rectTransform.offsetMax = new Vector2(0f, 0f);
        }

        public void Update()
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

            // Any other state, including transitions, disables interaction and raycast blocking,
            // so clicks never reach a half-shown menu.
            if (info.IsName("Open"))
            {
                canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
            }
            else
            {
                canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
            }
        }
    }
}
