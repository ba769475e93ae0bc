/*
 * Base of every behaviour-tree node and the factory that builds a tree from XML: each element's
 * tag picks a Build function in the builders table, GetComponents builds child elements through
 * the same table, and leaves resolve the unit's methods and properties by reflection at build
 * time. Behave runs once per tick and returns the node's ReturnCode.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Calretro.Game.Behavior.Components.Composites;
using Calretro.Game.Behavior.Components.Decorators;
using Calretro.Game.Behavior.Components.Leaves;

namespace Calretro.Game.Behavior
{
    /// <summary>
    /// A node of a behaviour tree, built from its XML element by the NAME of its class.
    /// </summary>
    public abstract class BComponent
    {
        protected static readonly string ATTRIBUTE_NAME = "name";

        /// <summary>
        /// Keyed by the element's tag name, matched case-sensitively; a new node type needs its
        /// entry here.
        /// </summary>
        private static readonly Dictionary<string, Func<XmlNode, MonoBehaviour, BComponent>> builders = new Dictionary<string, Func<XmlNode, MonoBehaviour, BComponent>>
        {
            { RootSelector.NAME, RootSelector.Build },
            { Selector.NAME, Selector.Build },
            { Sequence.NAME, Sequence.Build },
            { RandomSelector.NAME, RandomSelector.Build },
            { Inverter.NAME, Inverter.Build },
            { UntilTrue.NAME, UntilTrue.Build },
            { UntilFalse.NAME, UntilFalse.Build },
            { Condition.NAME, Condition.Build },
            { ActionMethod.NAME, ActionMethod.Build },
            { ActionRoutine.NAME, ActionRoutine.Build }
        };

        protected string Name { get; set; }

        public abstract ReturnCode Behave();

        /// <summary>the nodes built from the child elements of the node</summary>
        protected static BComponent[] GetComponents(XmlNode node, MonoBehaviour mono)
        {
            List<BComponent> components = new List<BComponent>();
            foreach (XmlNode child in node.ChildNodes)
            {
                // Only elements become nodes, so comments, text and whitespace between children
                // are skipped.
                if (child.NodeType == XmlNodeType.Element)
                {
                    components.Add(Create(child, mono));
                }
            }
            return components.ToArray();
        }

        /// <summary>the node built from the first child element of the node</summary>
        public static BComponent GetComponent(XmlNode node, MonoBehaviour mono)
        {
            // Every child is built, so a bad later sibling still throws, though only the first is
            // kept; given an XmlDocument, the first child element is its root element.
            BComponent[] components = GetComponents(node, mono);
            if (components.Length == 0)
            {
                throw new NullReferenceException(string.Format("BComponent: [{0}] has no child", node.Name));
            }
            return components[0];
        }

        protected static string GetAttributeValue(XmlNode node, string attribute)
        {
            XmlAttribute a = node.Attributes[attribute];
            // A missing attribute gives an empty string, so a node without a name gets an empty
            // Name and a leaf without a method or property fails its lookup in Build.
            return a != null ? a.Value : string.Empty;
        }

        protected static ActionPropertyGet FindProperty(Type type, string propertyName, MonoBehaviour mono)
        {
            // Only public properties are found; none gives null, which the leaf's Build turns into
            // an error.
            PropertyInfo property = type.GetProperty(propertyName);
            return property != null ? new ActionPropertyGet(property, mono) : null;
        }

        private static BComponent Create(XmlNode node, MonoBehaviour mono)
        {
            Func<XmlNode, MonoBehaviour, BComponent> build;
            if (!builders.TryGetValue(node.Name, out build))
            {
                throw new NotSupportedException(string.Format("BComponent: i don't know the node [{0}]", node.Name));
            }
            return build(node, mono);
        }
    }
}
