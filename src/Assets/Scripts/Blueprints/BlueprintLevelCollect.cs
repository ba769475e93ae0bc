using UnityEngine;
using UnityEngine.UI;

using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;

namespace Calretro.Game.Blueprint
{
	public class BlueprintLevelCollect : MonoBehaviour
	{
		public void OnActiveBlueprintPart(Calretro.Game.SaveDatas.Map.Xml.Blueprint blueprint)
		{
			// Only names that match a child are counted, and a name listed twice counts twice. The
			// check below subtracts one so the "all" child itself is not expected.
			var count = 0;
			foreach(string n in blueprint.names)
			{
				var tform = transform.FindChild(n);
				if(tform != null)
				{
					count +=1;
					tform.gameObject.SetActive(true);
				}
			}

			// se todos as partes foram ativas, mostra algo para assinalar que todas as partes foram obitidas
			if(count == transform.childCount -1)
			{
				transform.FindChild("all").gameObject.SetActive(true);
			}
		}
	}
}
