/*
 * Scene singleton for the mode options screen: the Animator bool "showMode" opens and closes it,
 * and its death and race UIModeMatch children are found in Awake, then hidden and loaded from
 * Modesdoc in Start. OnShowMatch opens the screen with one panel shown and the other hidden.
 * Escape or "B" while the screen is idle starts a fade and ends the music, then "menu_main" loads
 * once the fade reaches "fade_in_menu_on".
 */
using UnityEngine;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Fx;
using Calretro.Game.Music;
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeOptions : SingleTemp<UIModeOptions>
    {
        public bool isVisible
        {
            // This reads the animator parameter rather than the playing state, so it shows the
            // request before the animation catches up.
            get { return anim.GetBool("showMode"); }
            set { anim.SetBool("showMode", value); }
        }

        public bool isHideAnimState
        {
            get { return anim.GetCurrentAnimatorStateInfo(0).IsName("Mode_Options_Idle"); }
        }

        public bool isShowAnimState
        {
            get { return anim.GetCurrentAnimatorStateInfo(0).IsName("Mode_Options_open"); }
        }

        public Modesdoc modes
        {
            get;
            private set;
        }

        private UIModeMatch death;
        private UIModeMatch race;
        private Animator anim;
        private Animator fadeOut;
        private bool waitForFadeOut;
        

        public void OnShowMatch(MatchTypes type)
        {
            isVisible = true;
            switch (type)
            {
                case MatchTypes.death:
                    this.death.isShow = true;
                    this.race.isShow = false;
                    break;
                case MatchTypes.race:
                    this.race.isShow = true;
                    this.death.isShow = false;
                    break;
            }
        }

        public override void Awake()
        {
            base.Awake();
            this.anim = this.GetComponent<Animator>();

            UIModeMatch match = null;
            // Only direct children are searched; a later child with the same type replaces an
            // earlier one.
            foreach (UnityEngine.Transform tr in this.transform)
            {
                match = tr.GetComponent<UIModeMatch>();
                if (match != null)
                {
                    switch (match.type)
	                {
		                case MatchTypes.death:
                            this.death = match;
                        	break;
                        case MatchTypes.race:
                            this.race = match;
                            break;
                        default:
                            break;
	                }
                }
            }
        }

        public void Start()
        {
            this.death.isShow = false;
            this.race.isShow = false;
            fadeOut = UnityEngine.GameObject.Find("FADE_IN_menu").GetComponent<UnityEngine.Animator>();
            waitForFadeOut = false;

            // Both panels get the same Modesdoc instance, which has to be loaded before Initiation
            // reads it.
            modes = Modesdoc.Load();
            this.death.Initiation(modes);
            this.race.Initiation(modes);
        }

        public void Update()
        {
            // After the fade starts, input is ignored; LoadScene is called on each frame the fade
            // animator stays in that state.
            if (waitForFadeOut)
            {
                if (fadeOut.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
                {
                    FxLoaderView.LoadScene("menu_main");
                }
                return;
            }

            if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.Escape) || UnityEngine.Input.GetButton("B"))
            {
                // Leaving is allowed only while the idle animation plays, so with a panel open,
                // Escape is first handled by that panel's StBack.
                if (this.isHideAnimState)
                {
                    waitForFadeOut = true;
                    fadeOut.SetBool("start", true);
                    Calretro.Game.Singleton.SingleDontDestroy<MusicManager>.instance.OnCurrentMusicEnd();
                }
            }
        }
    }
}
