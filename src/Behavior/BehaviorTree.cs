using System.Xml;
using UnityEngine;
using Calretro.Game.Unit;

namespace Calretro.Game.Behavior
{
    /// <summary>
    /// Builds the behaviour tree of the unit on this object from the game's data and ticks it each frame.
    /// </summary>
    public class BehaviorTree : MonoBehaviour
    {
        [Tooltip("the tree in the game's data, e.g. Data/Behavior/chainsaw")]
        public string tree;

        private UnitBase unit;
        private BComponent root;

        public void Start()
        {
            unit = GetComponent<UnitBase>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Resources.Load<TextAsset>(tree).text);
            root = BComponent.GetComponent(xmlDoc, unit);
        }

        public void Update()
        {
            if (unit.pause) return;
            root.Behave();
        }
    }
}
