/*
 * A collectible blueprint part. At start it hides itself if the map manager already records it as
 * collected. Otherwise it checks each frame for the player inside its rectangle, then records the
 * collection, hides itself and shows a pooled catch effect for effectTime seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Blueprint
{
	public class BlueprintCollect : MonoBehaviour
	{
		public string nameId = string.Empty;
		public Rect area;
		public GameObject catchEffect;
		public float effectTime = 3;

		public Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type type;

		private Transform tme;
		public void OnDrawGizmos()
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(area.center + (Vector2)transform.position, area.size);
		}

		public void Awake()
		{
			tme = transform;
		}

		public void Start()
		{
			if(MapManager.instance.IsBlueprintCollected(this))
			{
				gameObject.SetActive(false);
			}
		}

		public void Update()
		{
			var v2 = (Vector2)tme.position;
			// area is relative to this object, so both corners are shifted by its position.
			// OverlapArea gives at most one collider on the player layer, and that collider must
			// also carry the Player tag.
			var col = Physics2D.OverlapArea(area.min + v2, area.max + v2, LayersManager.LAYER_MASK_PLAYER);
			if( col && col.tag == "Player")
			{
				MapManager.instance.CollectBlueprint(this);
				gameObject.SetActive(false);
				if(catchEffect)
				{
					// The coroutine runs on the pool manager because this object was just
					// deactivated, and Unity does not run coroutines on an inactive object.
					PoolManager.Instance.StartCoroutine(ShowCatchEffect());
				}
			}
		}

		private IEnumerator ShowCatchEffect()
		{
			var go = PoolManager.Instance.Pull(catchEffect, tme.position, Quaternion.identity);
			yield return new WaitForSeconds(effectTime);
			PoolManager.Instance.Push(go);
		}
	}
}
