/*
 * One match type's options as an XML element; each field maps to an attribute, and the
 * initializers are the values a type gets when it has no saved entry.
 */
using System.Xml.Serialization;

namespace Calretro.Game.Gui.Multiplayer.ModeOptions.XML
{
    /// <summary>
    /// The options of one match type.
    /// </summary>
    public class Mode
    {
        public const string PROP_NAME_KNIFE = "knife";
        public const string PROP_NAME_GRENADE = "grenade";
        public const string PROP_NAME_BEST_OFF = "bestOff";

        [XmlAttribute("type")]
        public MatchTypes type;

        [XmlAttribute(PROP_NAME_KNIFE)]
        public bool knife = true;

        [XmlAttribute(PROP_NAME_GRENADE)]
        public bool grenade = true;

        [XmlAttribute(PROP_NAME_BEST_OFF)]
        public int bestOff = 3;
    }
}
