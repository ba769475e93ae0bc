/*
 * Tracks an enemy's energy, runs its hit reaction and hands death to DestroyMe. OnHit ignores new
 * hits while one is in progress, subtracts the hit power unless the enemy is indestructible, shows
 * a pooled hit particle and starts HitBlink. HitBlink either flashes the collected materials for
 * hitTime seconds or calls DestroyMe when energy is gone, and then accepts hits again. Start
 * gathers the flash materials once, and HitDestroy lets subclasses kill the enemy through the same
 * path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Enemys
{
    /// <summary>
    /// Klasa, która tworzy przeciwników w grze.
    /// </summary>
    public class Enemy : Unit.UnitBase
    {
        // does not fix flash, partcile werw flicker
        public static readonly float SHADER_SELFILLUM_ON = 1.0f;
        /// <summary>
        /// Shader values that the HitMaterial setter writes while flashing; the OFF values restore
        /// the normal look.
        /// </summary>
        public static readonly float SHADER_FLASHAMOUNT_ON = 0.33f;
        public static readonly Color SHADER_COLOR_ON = new Color(1.00f, 0.98f, 0.73f, 1.00f);

        public static readonly float SHADER_SELFILLUM_OFF = 0.0f;
        public static readonly float SHADER_FLASHAMOUNT_OFF = 0.0f;
        public static readonly Color SHADER_COLOR_OFF = new Color(1, 1, 1, 1);
        /// <summary>
        /// Name of a child left out of the flash materials and, in subclasses, out of sprite
        /// choice.
        /// </summary>
        public static readonly string FX_BOX = "fx_box";

        /// <summary>
        /// Określa "zdrowie" przeciwnika, gdy == 0 to przeciwnik jest martwy.
        /// </summary>
        public int energy = 10;

        /// <summary>
        /// Określa czas koloru biały po trafieniu przeciwnika.
        /// </summary>
        public float hitTime = 1.0f;
        [Tooltip("is the time of appearance of the object hit")]
        public float hitShowTime = 2;

        /// <summary>
        /// Określa efekt "fajerwerków"/trafienia. Wyświetlany na "centrum"/oraz rotacji obiektu trafienia.
        /// </summary>
        [Tooltip("when we get hit a bullet then we place prefab hit")]
        public GameObject hit;

        /// <summary>
        /// Nieśmiertelnoć przeciwnika
        /// </summary>
        public bool indestructible = false;
        /// <summary>
        /// true - nie używamy fix flash
        /// </summary>
        [Tooltip("true - nie używamy fix flash")]
        public bool isDontUseFlash = false;

        /// <summary>
        /// Remaining energy, reset from energy on enable and resurrection; it can go below zero
        /// because a hit subtracts its full power.
        /// </summary>
        protected int currentEnergy = 0;

        /// <summary>
        /// Flash materials found at Start; it stays empty when no renderer uses the flash shader,
        /// which turns the flash off.
        /// </summary>
        protected Material[] hitMaterials = new Material[0];

        /// <summary>
        /// Określa czy przeciwnik ma energię.
        /// </summary>
        public bool IsEnergy { get { return currentEnergy > 0; } }

        /// <summary>
        /// Aktualny stan trafienia przeciwnika.
        /// </summary>
        private bool hitMe = false;

        /// <summary>
        /// Writes self-illumination, flash amount and colour to every collected material; does
        /// nothing when isDontUseFlash is set or no material was found.
        /// </summary>
        private bool HitMaterial
        {
            set
            {
                if (!isDontUseFlash && hitMaterials.Length > 0)
                {
                    int i = 0, count = hitMaterials.Length;
                    for (i = 0; i < count; i++)
                    {
                        hitMaterials[i].SetFloat("_SelfIllum", value ? SHADER_SELFILLUM_ON : SHADER_SELFILLUM_OFF);
                        hitMaterials[i].SetFloat("_FlashAmount", value ? SHADER_FLASHAMOUNT_ON : SHADER_FLASHAMOUNT_OFF);
                        hitMaterials[i].SetColor("_Color", value ? SHADER_COLOR_ON : SHADER_COLOR_OFF);
                    }
                }
            }
        }

        public virtual void OnEnable()
        {
            currentEnergy = energy;
        }

        // ----------------------------------------------------------------

        public override void OnHit(HitMessage hitMsg)
        {
            // A hit that arrives while hitMe is set is dropped completely, with no damage and no
            // particle, until HitBlink clears the flag.
            if (hitMe)
            {
                return;
            }
            hitMe = true;
            //-----

            if (!indestructible)
            {
                if (hitMsg != null)
                {
                    // Example: energy 10 and hits of power 4 leave 6, then 2, then -2, and the
                    // third hit leads to DestroyMe.
                    currentEnergy = currentEnergy - hitMsg.Power;
                }
            }

            if ( (hitMsg != null) && (hit != null))
            {
                // Runs on the pool manager, so the particle still goes back to the pool if this
                // enemy's own coroutines stop.
                PoolManager.Instance.StartCoroutine(ShowHitParticle(hitMsg));
            }

            // Started on this object; when energy is gone it reaches DestroyMe before OnHit
            // returns.
            base.StartCoroutine(HitBlink());
        }
        #region life cycle

        public override void OnResurrection()
        {
            currentEnergy = energy;

            // Clearing the guard lets a unit that died mid-hit be hit again after resurrection.
            hitMe = false;

            base.OnResurrection();
        }

        public override void Start()
        {
            base.Start();
            // Materials are collected after the base Start; until then hitMaterials is empty and
            // hits do not flash.
            TakeHitMaterials();
        }

        /// <summary>
        /// Gathers this object's material and then its descendants', keeping only those using the
        /// "Sprites/Diffuse Flash" shader, and copies them into hitMaterials in the order found.
        /// </summary>
        private void TakeHitMaterials()
        {
            LinkedList<Material> allMaterials = new LinkedList<Material>();
            TakeMaterial(transform, allMaterials);

            FindMaterial(transform, allMaterials);

            if (allMaterials.Count > 0)
            {
                hitMaterials = new Material[allMaterials.Count];

                int i = 0;
                foreach (Material item in allMaterials)
                {
                    hitMaterials[i++] = item;
                }
                allMaterials.Clear();
            }
        }

        private void FindMaterial(Transform currentTransform, LinkedList<Material> allMaterials)
        {
            foreach (Transform transformChild in currentTransform)
            {
                // nie dodajemy materialu fx_box, bo jest zmieniany po uderzeniu celu w pudełko
                if (transformChild.name == FX_BOX)
                {
                    continue;
                }

                TakeMaterial(transformChild, allMaterials);

                if (transformChild.childCount > 0)
                {
                    FindMaterial(transformChild, allMaterials);
                }
            }
        }

        private void TakeMaterial(Transform t, LinkedList<Material> allMaterials)
        {
            Material findMaterial;
            Renderer renderer = t.GetComponent<Renderer>();
            if (renderer != null && renderer.material != null)
            {
                // renderer.material gives this renderer its own material instance, so flashing one
                // enemy does not change others that share the asset.
                findMaterial = renderer.material;
                if (findMaterial.shader.name == "Sprites/Diffuse Flash")
                {
                    allMaterials.AddLast(findMaterial);
                }
            }
        }

        #endregion
        // ----------------------------------------------------------------

        protected void HitDestroy()
        {
            // Zeroes energy and clears the guard so the OnHit(null) below is not ignored; a null
            // message applies no damage and no particle, and HitBlink goes straight to DestroyMe.
            currentEnergy = 0;
            hitMe = false;
            OnHit(null);
        }

        // ----------------------------------------------------------------
        // coroutine

        protected virtual IEnumerator HitBlink()
        {
            // With energy left the enemy flashes for hitTime seconds; otherwise it is destroyed at
            // once with no wait.
            if (IsEnergy)
            {
                HitMaterial = true;
                yield return new WaitForSeconds(hitTime);
            }
            else
            {
                DestroyMe();

            }

            HitMaterial = false;

            hitMe = false;
        }

        /// <summary>
        /// Zakłąda, że compononet rotacja jest obsługiwana w prefab.
        /// </summary>
        protected virtual IEnumerator ShowHitParticle(HitMessage msg)
        {
                // Pulls the hit prefab at the hit point, turned left when the shot moved left or
                // had no x speed (Speed.x ≤ 0) and right otherwise, and returns it to the pool
                // after hitShowTime seconds.
                if (!hit)
                {
                    yield break;
                }

                // obrócnie, gdy strzelano na bok
                GameObject currentHit = PoolManager.Instance.Pull(hit, msg.Point, (msg.Speed.x <= 0) ? HIT_DIRECTION_OYLEFT : HIT_DIRECTION_OYRIGHT);
                yield return new WaitForSeconds(hitShowTime);
                PoolManager.Instance.Push(currentHit);
        }
    } // public class Enemy
} // namespace Calretro.Game.Units.Enemys {
