/*
 * Two match types, which XML serialization writes as the strings death and race.
 */
using System;
using System.Xml.Serialization;


namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    [Serializable()]
    public enum MatchTypes
    {
        [XmlEnum("death")]
        death,

        [XmlEnum("race")]
        race,
    }
}
