/*
 * Keeps a history of opened menus as a linked list used like a stack. ShowMenu hides the newest
 * entry and appends a new one, and Back hides and removes the newest and shows the one before it.
 * LoadScene runs a fade-out coroutine that signals the music manager and waits for the fade
 * animation before loading through FxLoaderView. While that coroutine is running, lockLoadScene
 * makes further load requests do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Fx;
using Calretro.Game.Singleton;
using Calretro.Game.Music;

namespace Calretro.Game.Gui
{
    public class MenuManager : SingleTemp<MenuManager>
    {
        public Menu currentMenu;
        public GameObject firstSelected;
        public bool lockBack { get; set; }

        private LinkedList<BackPoint> backPath = new LinkedList<BackPoint>();
        private GameObject fadeOut;
        private bool lockLoadScene;

        public override void Awake()
        {
            base.Awake();
            // FindChild searches direct children only, so the fade object must be an immediate
            // child named "FADE_IN_menu".
            fadeOut = transform.FindChild("FADE_IN_menu").gameObject;
            lockLoadScene = false;
        }

        public void Start()
        {
            // ShowMenu must come first: SelectedButton acts on the newest history entry and does
            // nothing while the history is empty.
            ShowMenu(currentMenu);
            SelectedButton(firstSelected);
        }

        public void Back()
        {
            // With one entry left, Back does nothing, so the first menu shown always stays in the
            // history.
            if (lockBack || backPath.Count <= 1) return;

            var backCurrent = backPath.Last;

            if (backCurrent != null)
                backCurrent.Value.Hide();

            backPath.RemoveLast();

            var backPoint = backPath.Last;

            if (backPoint != null)
                backPoint.Value.Show();
        }

        /// <summary>
        /// Закрывает приложение.
        /// </summary>
        public void Exit()
        {
            Application.Quit();
        }

        public void LoadScene(string sceneName)
        {
            if (!lockLoadScene)
            {
                StartCoroutine(GotoSelectedLevel(sceneName));
            }
        }

        private IEnumerator GotoSelectedLevel(string sceneName)
        {
            lockLoadScene = true;

            Animator anim = fadeOut.GetComponent<Animator>();
            anim.SetBool("start", true);

            SingleDontDestroy<MusicManager>.instance.OnCurrentMusicEnd();

            while (true)
            {
                // The animator state is checked every half second, so the load can start up to 0.5
                // s after the fade reaches "fade_in_menu_on".
                yield return new WaitForSeconds(0.5f);

                if (anim.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
                    break;
            }

            // The lock is cleared before the load request.
            lockLoadScene = false;
            FxLoaderView.LoadScene(sceneName);
        }

        public void ShowMenu(Menu menu)
        {
            if (backPath.Last != null)
                backPath.Last.Value.Hide();

            backPath.AddLast(new BackPoint(menu));
        }

        public void SelectedButton(GameObject gObject)
        {
            if (backPath.Last != null)
                backPath.Last.Value.SelectButton(gObject);
        }
    }
}
