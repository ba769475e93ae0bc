/*
 * XML-mapped player tuning. A player root holds one PropertyGeneral per hold name, with move
 * speed, grip time and jump values. Selecting a hold name swaps the current set and raises
 * ChangeProperty with the new set and the previous one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Calretro.Game.Units.Player;
using UnityEngine;

namespace Calretro.Game.Units.Player.Property {
    [XmlRoot("player")]
    public class PlayerProperty {
        public delegate bool DelChangeProperty(PropertyGeneral newProperty, PropertyGeneral oldProperty, PlayerProperty property);

        public static readonly string HOLD_NAME_NOTHING = "nothing";
        public static readonly string HOLD_NAME_GUN = "gun";
        public static readonly string HOLD_NAME_GUN_SECOND = "gun second";

        [XmlElement("properties")]
        public List<PropertyGeneral> properties = new List<PropertyGeneral>();

        public event DelChangeProperty ChangeProperty;

        public string SelectProperty {
            set {
                // The first entry whose hold matches is used. An unknown name logs an error and
                // leaves both the current set and the flag unchanged.
                PropertyGeneral p = properties.Find(h => h.hold == value);
                if(p == null) {
                    Debug.LogError(string.Format("{0}.SelectProperty - can't find property hold[ {1} ]", typeof(PlayerProperty).FullName, value));
                    return;
                }
                // On the first successful selection, handlers receive null as the old set.
                PropertyGeneral oldProp = currentProp;
                currentProp = p;
                // Only "nothing" counts as unarmed; both "gun" and "gun second" set the flag to
                // false.
                isNothing = value == HOLD_NAME_NOTHING;

                if(ChangeProperty != null)
                    ChangeProperty(currentProp, oldProp, this);
            }
        }
        /// <summary>
        /// 当前属性配置文件，只能链式设定不能直接指令设置
        /// </summary>
        public PropertyGeneral CurrentProperty { get { return currentProp; } }
        /// <summary>
        /// 非判定方法，判定玩家是否不持武器
        /// </summary>
        public bool IsNothing { get { return isNothing; } }

        /// <summary>
        /// Null until the first successful SelectProperty.
        /// </summary>
        private PropertyGeneral currentProp;
        private bool isNothing;
    }
    public class PropertyGeneral {
        [XmlAttribute("hold")]
        public string hold;
        [XmlElement("speedMove")]
        public float speedMove;
        [XmlElement("timeStayOnGrip")]
        public float timeStayOnGrip;

        [XmlElement("jump")]
        public PropertyJump jump;
    }
    public class PropertyJump {
        [XmlAttribute("force")]
        public float force;
        [XmlAttribute("maxTime")]
        public float maxTime;
        [XmlAttribute("edgeGrip")]
        public float edgeGrip;
        [XmlAttribute("jetJump")]
        public float jetJump;
        /// <summary>
        /// JetPack uses this to scale the launch velocity of the thrown jetpack.
        /// </summary>
        [XmlAttribute("jetThrow")]
        public float jetThrow;
    }
}
