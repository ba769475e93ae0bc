/*
 * XML player entry: id and win count stored as attributes.
 */
using System.Xml.Serialization;
namespace Calretro.Game.Gui.Multiplayer.PointsCount.XML
{
    public class Player
    {
        [XmlAttribute("id")]
        public int id;

        [XmlAttribute("winners")]
        public int winners;
    }
}
