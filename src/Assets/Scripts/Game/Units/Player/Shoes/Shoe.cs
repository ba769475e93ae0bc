/*
 * Boot power-up that lets the guy damage whatever he lands on. IsHitSomething probes a box under
 * the feet and sends a deathtouch hit to each unit found there. It spends one charge per call that
 * hits anything. When the charges run out, the IsActive setter turns the boots off. IsActive keeps
 * the fx child, the guy's material and the GUI counters in step with the on or off state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnitBase = Calretro.Game.Unit.UnitBase;
using EnemyStatic = Calretro.Game.Units.Enemys.EnemyStatic;
using Box = Calretro.Game.Units.Enemys.Box;
using Singleton = Calretro.Game.Singleton;
using HitType = Calretro.Game.Hit.HitType;
using HitMessage = Calretro.Game.Hit.HitMessage;

namespace Calretro.Game.Units.Player.Shoes {
	public class Shoe : MonoBehaviour {
		/// <summary>
		/// Landing effect: the particle is pulled from the pool at this position plus the offset
		/// and pushed back after time seconds.
		/// </summary>
		[System.Serializable]
		public struct Effect {
			public GameObject particle;

			public float time;

			public Vector2 position;
		}

		public int hitCount = 10;
		public int hitPower;
		public Vector2 size;
		public string[] layers;
		public float oyHight = 6f;
		public Effect effect;
		public Material shoeMaterial;
		public GameObject outObject; //obietk będzie wystrzelony jak sie wyklapczą buty

		private int layerMask;
		private Transform tme;
		private int currentHitCount;
		private HitMessage hitMsg = new HitMessage();
		private Guy guy;
		private GameObject fx;
		private bool isInitiate;
		private bool _isActive;

		public bool isJumpMore { get; private set; }

		public bool IsActive {
			get { return _isActive; }
			set {
				// Records that IsActive was assigned, so Start does not overwrite a value set
				// before it ran.
				isInitiate = true;
				// The out effect and GUI hiding run only on a real on-to-off change; off-to-on
				// shows the fx and GUI instead.
				if (_isActive && !value) {
					// Started on PoolManager so the four-second pull and push keeps running if
					// this object is deactivated.
					PoolManager.Instance.StartCoroutine(OutEffect());
					fx.SetActive(false);
					if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
						Singleton.SingleTemp<Gui.GUIManager>.instance.SetShoesShow(guy, false);
					}
				} else if (!_isActive && value) {
					fx.SetActive(true);
					if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
						Singleton.SingleTemp<Gui.GUIManager>.instance.SetShoes(guy, true, hitCount);
					}
				}
				_isActive = value;

				// Setting true while already active skips both transition branches but still
				// refills the charges through OnLoadHitCount.
				if (_isActive) {
					guy.mgAnims.currentMaterial = shoeMaterial;
					OnLoadHitCount();
				} else {
					guy.mgAnims.currentMaterial = null;
				}
			}
		}

		public void OnDrawGizmos() {
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(transform.position, size);
		}

		public void OnLoadHitCount() {
			currentHitCount = hitCount;

			if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
				Singleton.SingleTemp<Gui.GUIManager>.instance.SetShoesJumpCount(guy, currentHitCount);
			}
		}

		public void Awake() {
			tme = transform;
			fx = tme.FindChild("fx").gameObject;
			guy = tme.parent.GetComponent<Guy>();
			hitMsg
				.SetPower(hitPower)
				.SetHit(HitType.Deathtouch);
			layerMask = LayersManager.GetLayerMask(layers);
		}

		public void Start() {
			// Applying false here runs neither transition branch, because old and new values are
			// both false; it only clears the guy's material.
			if (!isInitiate) { IsActive = false; }
		}

		public bool IsHitSomething() {
			var hitSize = size * 0.5f;
			// Probe centre sits size.y below the feet plus the distance the current vertical speed
			// covers. Example: size (1, 0.5) and a converted fall offset of 0.3 put the centre 0.8
			// below, with a box of half-size (0.5, 0.25).
			var position = (Vector2)(transform.position + Vector3.down * (size.y + Mathf.Abs(UnitBase.ConvertVelocityToTransformOffset(guy.body.velocity.y))));
			var isHit = false;
			var hits = Physics2D.OverlapAreaAll(position - hitSize, position + hitSize, layerMask);
			var units = new List<UnitBase>(5);
			for (int i = 0, e = hits.Length; i < e; i++) {
				// Skips empty entries and the wearer's own collider.
				if (hits[i] == null || hits[i].gameObject == guy.gameObject) { continue; }
				var currentUnitHit = hits[i].GetComponent<UnitBase>();
				var currentBox = currentUnitHit as Box;
				var currentEnemySta = currentUnitHit as EnemyStatic;
				if ((currentBox && currentBox.notAffect.shoes)
					|| (currentEnemySta && currentEnemySta.ignoreBoots)) { continue; }
				// Each unit is hit at most once per call, even when several of its colliders
				// overlap the box.
				if (currentUnitHit && !units.Exists((x) => { return x == currentUnitHit; })) {
					var otherGuy = currentUnitHit as Guy;
					// Another guy without an active helmet and not blinking is also reported to
					// the wearer, as a bullet hit would be.
					if (otherGuy != null && !otherGuy.mgHelmet.IsActive && !otherGuy.isBlinking) { guy.OnBulletHitSomething(otherGuy); }
					currentUnitHit.OnHit(hitMsg);
					units.Add(currentUnitHit);
				}
				// Any collider that passes the filters counts as a hit, including one with no
				// UnitBase. After the first one, the rest only take damage, so a call spends at
				// most one charge. Example: hitCount 10 turns the boots off on the tenth hitting
				// call.
				if (isHit) { continue; }
				if (effect.particle) { StartCoroutine(ShowEffect()); }
				if ((currentHitCount -= 1) <= 0) { IsActive = false; }

				if (Singleton.SingleTemp<Gui.GUIManager>.instance != null) {
					Singleton.SingleTemp<Gui.GUIManager>.instance.SetShoesJumpCount(guy, currentHitCount);
				}
				// isJumpMore is set when jump is held on a hit and cleared on a call with no hit;
				// a hit without jump leaves its previous value.
				if (guy.IsControlJump) { isJumpMore = true; }
				isHit = true;
			}
			if (!isHit) { isJumpMore = false; }
			return isHit;
		}

		private IEnumerator ShowEffect() {
			var go = PoolManager.Instance.Pull(effect.particle, (Vector2)transform.position + effect.position, Quaternion.identity);
			yield return new WaitForSeconds(effect.time);
			PoolManager.Instance.Push(go);
		}

		private IEnumerator OutEffect() {
			var go = PoolManager.Instance.Pull(outObject, (Vector2)transform.position, Quaternion.identity);
			yield return new WaitForSeconds(4f);
			PoolManager.Instance.Push(go);
		}
	}
}
