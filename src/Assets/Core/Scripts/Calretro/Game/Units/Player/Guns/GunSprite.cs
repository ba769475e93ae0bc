/*
 * Flashes a gun's firing sprite. Awake keeps this object's own SpriteRenderer as the idle image
 * and the first child's renderer as the shot image. Each OnSwich hides the idle image, shows the
 * child for repeatAnimationTime seconds, then restores the idle image. Without a child, a flash
 * changes nothing.
 */
using UnityEngine;
using System.Collections;

namespace Calretro.Game.Units.Player.Guns
{
	/// <summary>
	/// The sprite of the gun is displayed if the gun showed the shot created a shot
	/// </summary>
	public class GunSprite : MonoBehaviour 
	{
		/// <summary>
		/// Index 0 is this object's renderer; index 1 is the first child's renderer, or null when
		/// there is no child.
		/// </summary>
		SpriteRenderer[] renderers;
		
		[Tooltip("time to display the shot")]
		public float repeatAnimationTime = 0.1f;
		
		public bool Visible {
			get{ return gameObject.activeSelf;}
			set{ gameObject.SetActive (value);}
		}

		public void OnSwich ()
		{
			StartCoroutine (Switch());
		}

		/// <summary>
		/// Coroutines stop when the object is deactivated, so this restores the idle image in case
		/// a flash was cut off part-way.
		/// </summary>
		public void OnDisable()
		{
			if (renderers [1] != null) {
				renderers[0].enabled = true;
				renderers[1].gameObject.SetActive (false);
			}
		}

		public void Awake()
		{
			renderers = new SpriteRenderer[2];

			renderers[0] = GetComponent<SpriteRenderer>();

			if (transform.childCount > 0) {
				renderers[1] = transform.GetChild (0).GetComponent<SpriteRenderer>();
				renderers[1].gameObject.SetActive (false);
			}

			renderers[0].enabled = true;
		}
		
		IEnumerator Switch ()
		{
			if (renderers [1] != null) {
				renderers[0].enabled = false;
				renderers[1].gameObject.SetActive (true);
			}

			yield return new WaitForSeconds (repeatAnimationTime);

			if (renderers [1] != null) {
				renderers[0].enabled = true;
				renderers[1].gameObject.SetActive (false);
			}
		}
	}
}
