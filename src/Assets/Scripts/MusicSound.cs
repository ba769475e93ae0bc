/*
 * Defines the XML shape of the volume settings: a musicsound root holding one volume element with
 * music and sound attributes.
 */
using System.Xml.Serialization;
namespace Calretro.Game.Inputs.MusicSound.XML {

    [XmlRoot("musicsound")]
    public class MusicSound {
        [XmlElement("volume")]
        public Volume volume;
    }

    public class Volume {

        [XmlAttribute("music")]
        public float music;

        [XmlAttribute("sound")]
        public float sound;
    }
}
