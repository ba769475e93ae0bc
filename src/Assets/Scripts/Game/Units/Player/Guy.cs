/*
 * Drives one player character each frame: Update samples the ground under the feet, then, unless
 * paused or dead, either hangs on a ledge or moves, jumps and tries to grip, and then picks an
 * animation clip. Every control read goes through Control, which answers false while the player is
 * dead, paused or inside a teleport, so those states ignore all input. A hit leads to the Die
 * coroutine, which hides the player and turns off its gravity and collisions, then respawns it,
 * reloads the scene, or in co-op leaves it for a revive through OnResurrection. ComeBack restores
 * gravity and starts Blink, during which hits do nothing. Awake must run first: it loads the
 * movement properties from an XML resource and caches the components the other methods use.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Calretro.Game.Unit;
using Calretro.Game.Hit;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Camera;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Singleton;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Units.Teleports;
using Calretro.Game.Units.Player.Climb;
using Calretro.Game.Units.Player.Property;

namespace Calretro.Game.Units.Player {
    /// <summary>
    /// The player: reads its controls, moves and jumps by its properties, grips ledges, drives its animation
    /// and sounds, takes hits, dies and comes back, and hands on to its equipment.
    /// </summary>
    public class Guy : UnitBase {
        /// <summary>
        /// What a checkpoint keeps of a player.
        /// </summary>
        public class Data {
            /// <summary>
            /// Filled by the data property; a gun name is null when the player has no gun manager,
            /// and the checkpoint OnResurrection then leaves that gun unchanged.
            /// </summary>
            public string guyName;
            public int guyId;
            public string gunNameA;
            public string gunNameB;
        }

        /// <summary>
        /// Resource path of the XML text that Awake deserializes into Properties; the asset must
        /// exist, or reading text.text in Awake fails.
        /// </summary>
        public static readonly string DATA_PROPERTIES = "Data/player";

        /// <summary>
        /// Left and right foot offsets and a radius, passed with the player's position to
        /// CheckGround in every Update to set IsGrounded.
        /// </summary>
        public Feet feet = new Feet(new Vector2(-0.25f, -0.5f), new Vector2(0.25f, -0.5f), 0.3f);
        [Tooltip("time from the death to coming back")]
        public float dieTime = 1f;
        [Tooltip("time of blinking after coming back, when hits do nothing")]
        public float blinkTime = 2f;

        public PlayerProperty Properties { get; private set; }
        public GuyAnim mgAnims { get; private set; }
        public Guns.TwoManager mgGuns { get; private set; }
        public JetPack mgJet { get; private set; }
        public Resurrect.Resurrector mgResurrect { get; private set; }
        public Helmet.HelmetsManager mgHelmet { get; private set; }
        public Grenades.Grenade mgGrenade { get; private set; }
        public Container mgMultiContainer { get; set; }

        /// <summary>
        /// Move compares this side, cast to int, with the input sign; when they are equal,
        /// horizontal speed is zeroed while the facing still turns.
        /// </summary>
        public SideDirect? oXLock { get; set; }
        public TeleBetweenPoints teleEnteredCheckpoint { get; set; }
        public TeleBetweenLevels teleEnteredExit { get; set; }
        public bool isTryResurrectSomeone { get; set; }
        public bool isDie { get; private set; }
        public bool isBlinking { get; private set; }
        public bool IsStillJump { get; private set; }

        public bool IsClimb { get { return currentHold != null && currentHold.IsClimb; } }
        public bool isStIdleOrRes { get { return mgAnims.CurrentState == GuyAnim.States.idle || isTryResurrectSomeone; } }
        /// <summary>
        /// Falls back to 0 without a multiplayer container; it indexes the GUIMPManager slots and
        /// names the HUD child of this player.
        /// </summary>
        public int id { get { return mgMultiContainer != null ? mgMultiContainer.playerNumber : 0; } }
        public Data data {
            get {
                return new Data { guyName = name, guyId = id,
                    gunNameA = mgGuns != null ? mgGuns.ActiveGunNameA : null, gunNameB = mgGuns != null ? mgGuns.ActiveGunNameB : null };
            }
        }

        /// <summary>
        /// Each of these is false while the player is dead, paused or inside a teleport, because
        /// Control checks those states first.
        /// </summary>
        public bool IsControlFire { get { return Control(c => c.IsShoot, v => v.isShoot); } }
        public bool IsControlJump { get { return Control(c => c.IsJump, v => v.isJump); } }
        public bool IsControlThrow { get { return Control(c => c.IsThrow, v => v.isThrow); } }
        public bool IsControlUp { get { return Control(c => c.IsUp, v => v.isUp); } }
        public bool IsControlDown { get { return Control(c => c.IsDown, v => v.isDown); } }

        /// <summary>
        /// Left is tested before right, so if the keyboard holds left while a touch button holds
        /// right, the result is -1.
        /// </summary>
        private float ControlHorizontal {
            get {
                if(Control(c => c.HorizontalDirection.x < 0f, v => v.horizontalDirection.x < 0f)) return -1f;
                if(Control(c => c.HorizontalDirection.x > 0f, v => v.horizontalDirection.x > 0f)) return 1f;
                return 0f;
            }
        }

        private Knife mgKnife;
        private Shoes.Shoe mgShoe;
        private GuySoundsFx sounds;
        private SpriteRenderer sprite;
        private ClimbHold climbLeft, climbRight, currentHold;
        /// <summary>
        /// gravityScale keeps the body's own gravity from Awake; Catch and Die set the body's
        /// gravity to zero, and LetGo and ComeBack restore this value.
        /// </summary>
        private float jumpStart, gripTime, gravityScale;
        /// <summary>
        /// The previous frame's jump input and ground state, so a held jump triggers only once and
        /// the landing sound plays only on the frame of touchdown.
        /// </summary>
        private bool wasJump, wasGrounded;

        public override bool pause {
            get { return base.pause; }
            set {
                // Sleeping the body keeps physics from moving it while Update returns early.
                if(value) body.Sleep();
                else body.WakeUp();
                base.pause = value;
            }
        }

        #region Unity
        public override void Awake() {
            base.Awake();
            TextAsset text = Resources.Load<TextAsset>(DATA_PROPERTIES);
            Properties = (PlayerProperty)new XmlSerializer(typeof(PlayerProperty)).Deserialize(new StringReader(text.text));
            // The player starts holding nothing, so Properties.IsNothing picks the sounds without
            // a gun.
            Properties.SelectProperty = PlayerProperty.HOLD_NAME_NOTHING;

            mgAnims = GetComponent<GuyAnim>();
            sounds = GetComponent<GuySoundsFx>();
            sprite = GetComponent<SpriteRenderer>();
            mgGuns = GetComponentInChildren<Guns.TwoManager>();
            mgJet = GetComponentInChildren<JetPack>();
            mgResurrect = GetComponentInChildren<Resurrect.Resurrector>();
            mgHelmet = GetComponentInChildren<Helmet.HelmetsManager>();
            mgGrenade = GetComponentInChildren<Grenades.Grenade>();
            mgKnife = GetComponentInChildren<Knife>();
            mgShoe = GetComponentInChildren<Shoes.Shoe>();

            // Animations hear each property change, and the helmet, when present, follows each
            // animation change.
            Properties.ChangeProperty += mgAnims.ReportWhenProfChange;
            if(mgHelmet != null)
                mgAnims.ChangeAnimEvent += mgHelmet.SetAnim;

            // The climb child is optional; without it both holds stay null and Catch never grips.
            Transform climb = transform.FindChild("climb");
            if(climb != null) {
                climbLeft = ClimbHold.BuildLeft(climb, this);
                climbRight = ClimbHold.BuildRight(climb, this);
            }
            // Saved here, before Catch or Die can zero it.
            gravityScale = body.gravityScale;
        }

        public override void Start() {
            base.Start();
            if(SingleTemp<GUIManager>.instance != null)
                SingleTemp<GUIManager>.instance.GuySayHello(this);
            if(SingleTemp<CameraLookPlayer>.instance != null)
                SingleTemp<CameraLookPlayer>.instance.OnNewPlayerAdd(this);
            if(mgMultiContainer != null && SingleTemp<GUIMPManager>.instance != null) {
                // The GUIMPManager panel at this player's id is tagged with the id and shown.
                SingleTemp<GUIMPManager>.instance[id].playerId = id;
                SingleTemp<GUIMPManager>.instance[id].gameObject.SetActive(true);
            }
            // Any component with an OnShowExplo method reacts; DontRequireReceiver keeps this
            // silent when none exists.
            SendMessage("OnShowExplo", SendMessageOptions.DontRequireReceiver);
        }

        public void Update() {
            if(pause)
                return;

            // Ground is sampled before the death check, so IsGrounded stays current while dead.
            IsGrounded = CheckGround(tme.position, feet.leftPosition, feet.rightPosition, feet.radius);
            if(isDie)
                return;

            // Hanging replaces moving, jumping and gripping; Animate runs in both cases.
            if(IsClimb) {
                Hang();
            } else {
                Move();
                Jump();
                Catch();
            }
            Animate();
            // Stored after Jump has compared it, so the next frame sees this frame's ground state.
            wasGrounded = IsGrounded;
        }
        #endregion

        #region Controls
        /// <summary>
        /// A control of the multiplayer container, else of the first keyboard, the joypad or the touch buttons.
        /// </summary>
        private bool Control(Func<PropertyControl, bool> key, Func<VControl, bool> touch) {
            // Teleports block input from the moment one is entered until it is cleared, for
            // example by OnTeleportPosition.
            if(isDie || pause || teleEnteredExit != null || teleEnteredCheckpoint != null)
                return false;
            // A multiplayer container's control is the only source; keyboard, joypad and touch are
            // not consulted.
            if(mgMultiContainer != null)
                return key(mgMultiContainer.control);

            InputControl input = SingleDontDestroy<InputControl>.instance;
            VControl v = SingleTemp<VControl>.instance;
            // Each input object is tested for existence before use; any of keyboard, joypad or
            // touch holding the control gives true.
            return (input != null && ((input.keyboardFirst && key(input.keyboardFirst)) || (input.joypad && key(input.joypad))))
                || (v != null && touch(v));
        }
        #endregion

        #region Move
        private void Move() {
            float x = ControlHorizontal;
            // Facing changes only on nonzero input, so letting go keeps the last direction.
            if(x != 0f)
                Direction = Vector3.right * x;
            // Example: right held gives x = 1; if oXLock casts to 1, x becomes 0 and the player
            // faces right without moving.
            if(oXLock.HasValue && (int)oXLock.Value == (int)x)
                x = 0f;
            // Vertical speed is kept from the body, so gravity and jumps are not overwritten.
            velocity = new Vector2(x * Properties.CurrentProperty.speedMove, body.velocity.y);
        }

        /// <summary>
        /// Jumps from the ground, keeps rising while jump is held up to maxTime, flies by the jetpack and bounces on a stomp.
        /// </summary>
        private void Jump() {
            PropertyJump p = Properties.CurrentProperty.jump;
            bool jump = IsControlJump;

            // Only the press edge starts a jump, so holding jump through a landing does not jump
            // again.
            if(jump && !wasJump && IsGrounded) {
                StartJump(p.force, true);
                if(sounds != null)
                    sounds.PlayFx(Properties.IsNothing ? GuySoundsFx.SoundType.jump : GuySoundsFx.SoundType.jumpWithGun);
            } else if(IsStillJump) {
                // Example: with maxTime 0.3, jump held 0.2 s after take-off while rising resets
                // vertical speed to force; at 0.35 s, on release or once falling, IsStillJump ends
                // and cannot resume.
                if(jump && body.velocity.y > 0f && Time.time - jumpStart < p.maxTime)
                    velocity = new Vector2(body.velocity.x, p.force);
                else
                    IsStillJump = false;
            }

            // The jetpack pushes with jetJump on every frame it is active, without the held-jump
            // extension.
            if(mgJet != null && mgJet.IsJet)
                StartJump(p.jetJump, false);
            // A stomp needs active shoes, an airborne fall and a hit; isJumpMore decides whether
            // holding jump extends the bounce.
            if(mgShoe != null && mgShoe.IsActive && !IsGrounded && body.velocity.y < 0f && mgShoe.IsHitSomething())
                StartJump(p.force, mgShoe.isJumpMore);

            // Landing is the frame IsGrounded turns true after a frame off the ground.
            if(IsGrounded && !wasGrounded && sounds != null)
                sounds.PlayFx(Properties.IsNothing ? GuySoundsFx.SoundType.fall : GuySoundsFx.SoundType.fallWithGun);
            wasJump = jump;
        }

        private void StartJump(float force, bool still) {
            jumpStart = Time.time;
            IsStillJump = still;
            velocity = new Vector2(body.velocity.x, force);
        }

        /// <summary>
        /// Grips the ledge in front of the hand while falling.
        /// </summary>
        private void Catch() {
            // The hand is chosen by facing; a facing of exactly zero picks the right hand.
            ClimbHold hold = Direction.x < 0f ? climbLeft : climbRight;
            // Gripping happens only in the air and not while rising, and only when the hold
            // reports a ledge at the current position.
            if(hold == null || IsGrounded || body.velocity.y > 0f || !hold.IsHold(tme.position))
                return;

            currentHold = hold;
            // The player snaps to the ledge and loses speed and gravity, so it stays put; clearing
            // IsStillJump stops Jump from pushing after it lets go.
            tme.position = hold.GetHoldPosition(tme.position);
            gripTime = Time.time;
            IsStillJump = false;
            body.velocity = Vector2.zero;
            body.gravityScale = 0f;
        }

        /// <summary>
        /// Hangs on the ledge: after timeStayOnGrip, jump climbs up and down lets go.
        /// </summary>
        private void Hang() {
            bool jump = IsControlJump;
            // Speed is zeroed every frame so nothing drifts the player off the ledge.
            body.velocity = Vector2.zero;

            // Example: with timeStayOnGrip 0.2, input is ignored for 0.2 s after gripping.
            if(Time.time - gripTime >= Properties.CurrentProperty.timeStayOnGrip) {
                if(jump && !wasJump) {
                    currentHold.Jump(this);
                    LetGo();
                    // A hold that reports IsJump launches the player forward at move speed with
                    // edgeGrip upward speed.
                    if(currentHold.IsJump)
                        velocity = new Vector2(Direction.x * Properties.CurrentProperty.speedMove, Properties.CurrentProperty.jump.edgeGrip);
                } else if(IsControlDown) {
                    currentHold.Throw(this);
                    LetGo();
                }
            }
            wasJump = jump;
        }

        private void LetGo() {
            body.gravityScale = gravityScale;
        }

        private void Animate() {
            // Priority runs knife, grenade, ledge, then air by vertical speed, then ground by
            // horizontal input.
            GuyAnim.States state =
                mgKnife != null && mgKnife.isAttack ? GuyAnim.States.knife :
                mgGrenade != null && mgGrenade.isThrow ? GuyAnim.States.grenade :
                IsClimb ? GuyAnim.States.climbHold :
                !IsGrounded ? (body.velocity.y > 0f ? GuyAnim.States.jump : GuyAnim.States.fall) :
                ControlHorizontal != 0f ? GuyAnim.States.move : GuyAnim.States.idle;

            // the knife's and the grenade's clips play once: their end is what ends the stab or the throw
            if(state == mgAnims.CurrentState && (!mgAnims.isEndAnimation || state == GuyAnim.States.knife || state == GuyAnim.States.grenade))
                return;

            // A changed state is always set; an unchanged state is set again only after its clip
            // ended, and knife and grenade never are.
            switch(state) {
                case GuyAnim.States.knife: mgAnims.SetAnimKnife(); break;
                case GuyAnim.States.grenade: mgAnims.SetAnimGrenade(); break;
                case GuyAnim.States.climbHold: mgAnims.SetAnimClimbHold(); break;
                case GuyAnim.States.jump: mgAnims.SetAnimJump(); break;
                case GuyAnim.States.fall: mgAnims.SetAnimFall(); break;
                case GuyAnim.States.move: mgAnims.SetAnimMove(); break;
                default: mgAnims.SetAnimIdle(); break;
            }
        }
        #endregion

        #region Hit, die and come back
        /// <summary>
        /// Dead or blinking players ignore hits; an active helmet takes the hit in place of a
        /// death.
        /// </summary>
        public override void OnHit(HitMessage hitMsg) {
            if(isDie || isBlinking)
                return;
            if(mgHelmet != null && mgHelmet.IsActive) {
                mgHelmet.OnHit();
                return;
            }
            // Another player whose weapon sent the hit is credited with the kill; a hit from one's
            // own weapon is not counted.
            Guy killer = hitMsg.ParentSender != null ? hitMsg.ParentSender.GetComponent<Guy>() : null;
            if(killer != null && killer != this)
                killer.OnBulletHitSomething(this);
            StartCoroutine(Die());
        }

        /// <summary>
        /// Instant kills skip both the blink and the helmet.
        /// </summary>
        public override void OnInstantKill(HitMessage hitMsg) {
            if(!isDie)
                StartCoroutine(Die());
        }

        public void OnBoxHitMe() {
            // A box hit goes through OnHit, so blink and helmet still protect against it.
            OnHit(new HitMessage());
        }

        /// <summary>
        /// Dies, then comes back at the level's respawn point, or the level loads again (at its checkpoint, if one was passed).
        /// In co-op it waits for a living player of the party to revive it; when none lives, the level loads again.
        /// </summary>
        private IEnumerator Die() {
            isDie = true;
            IsStillJump = false;
            currentHold = null;
            body.velocity = Vector2.zero;
            body.gravityScale = 0f;
            // Collisions, gravity and sprite stay off until ComeBack.
            enabledAllCollisions = false;
            sprite.enabled = false;
            if(SingleTemp<GUIManager>.instance != null)
                SingleTemp<GUIManager>.instance.GuyDie(this);
            if(SingleTemp<CameraLookPlayer>.instance != null)
                SingleTemp<CameraLookPlayer>.instance.OnRemovePlayer(this);

            yield return new WaitForSeconds(dieTime);

            // In co-op the player never respawns itself; the scene reloads only when no Guy is
            // alive, this one counting as dead.
            if(SingleTemp<Respawn.Respawn>.instance != null && SingleTemp<Respawn.Respawn>.instance.isCoOp) {
                if(!Array.Exists(FindObjectsOfType<Guy>(), g => !g.isDie))
                    FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
                yield break;
            }

            Respawn.RespawnPoint point = null;
            // Waits frame by frame until a respawn point is free; if the Respawn object is missing
            // or disappears, point stays null and the level reloads.
            while(SingleTemp<Respawn.Respawn>.instance != null && (point = SingleTemp<Respawn.Respawn>.instance.RandomPoint(gameObject)) == null)
                yield return null;
            if(point == null) {
                FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
                yield break;
            }

            tme.position = point.position;
            Direction = point.direction;
            ComeBack();
        }

        /// <summary>
        /// Comes back where a living player of the party revived it (co-op).
        /// </summary>
        public override void OnResurrection() {
            // Ignored when the player is alive, so a revive cannot reset a living player.
            if(isDie)
                ComeBack();
        }

        private void ComeBack() {
            isDie = false;
            // Undoes Die's changes to gravity, collisions and sprite, and rejoins the camera.
            body.gravityScale = gravityScale;
            enabledAllCollisions = true;
            sprite.enabled = true;
            if(SingleTemp<CameraLookPlayer>.instance != null)
                SingleTemp<CameraLookPlayer>.instance.OnAddPlayer(this);
            SendMessage("OnShowExplo", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(Blink());
        }

        private IEnumerator Blink() {
            isBlinking = true;
            // The sprite toggles every 0.1 s, so a blinkTime of 2 gives about 20 toggles; dying
            // again ends the loop early.
            for(float end = Time.time + blinkTime; Time.time < end && !isDie; ) {
                sprite.enabled = !sprite.enabled;
                yield return new WaitForSeconds(0.1f);
            }
            // The sprite is left hidden if the player died while blinking.
            sprite.enabled = !isDie;
            isBlinking = false;
        }

        /// <summary>
        /// Comes back at a checkpoint with what it carried.
        /// </summary>
        public void OnResurrection(Vector2 position, Data data, int grenadeCurrentThrow) {
            // Places the player without touching isDie or gravity; a gun is set only when its
            // saved name is non-null, and grenades only when the count is positive and a launcher
            // exists.
            tme.position = position;
            if(data.gunNameA != null)
                mgGuns.ActiveGunNameA = data.gunNameA;
            if(data.gunNameB != null)
                mgGuns.ActiveGunNameB = data.gunNameB;
            if(grenadeCurrentThrow > 0 && mgGrenade != null)
                mgGrenade.OnTakeGrenades(grenadeCurrentThrow);
            StartCoroutine(Blink());
        }

        public void OnTeleportPosition(Vector2 position) {
            tme.position = position;
            body.velocity = Vector2.zero;
            // Clearing the checkpoint teleport lets Control read input again.
            teleEnteredCheckpoint = null;
        }
        #endregion

        #region Equipment
        /// <summary>
        /// Always reports the pickup as taken.
        /// </summary>
        public bool OnTakeGrenades() {
            mgGrenade.OnTakeGreanades();
            return true;
        }

        public bool OnTakeHelmet() {
            // Returns false and leaves the helmet as it is when one is already active.
            if(mgHelmet.IsActive)
                return false;
            mgHelmet.Active = mgHelmet.FindRandom;
            return true;
        }

        public bool OnTakeShoes() {
            mgShoe.IsActive = true;
            return true;
        }

        /// <summary>
        /// Told by a weapon of this player that it killed another player: in versus the kill counts, and at the best-of count the match ends.
        /// </summary>
        public void OnBulletHitSomething(Guy other) {
            GUIMPManager mp = SingleTemp<GUIMPManager>.instance;
            // Outside a multiplayer container with a GUIMPManager, kills are not counted.
            if(mp == null || mgMultiContainer == null)
                return;
            // Adds to this player's kill count; once the panel reports the maximum, the winner is
            // shown.
            mp[id].killsCounter += 1;
            if(mp[id].isKillsMax)
                mp.OnShowWinner();
        }
        #endregion
    }
}
