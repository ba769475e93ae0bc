/*
 * Holds the per-level points records and moves them to and from PlayerPrefs as XML text under the
 * key DATA_PATH. Load returns an empty record when nothing is stored. GetLevel finds a level by
 * name or adds one.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer.PointsCount.XML
{
    /// <summary>
    /// все записи об уровнях
    /// </summary>
    [XmlRoot("points")]
    public class Points
    {
        /// <summary>
        /// Used only as a PlayerPrefs key, not as a file path.
        /// </summary>
        public const string DATA_PATH = "/Data/points.xml";

        [XmlElement("level")]
        public List<Level> levels;

        public static void Save(Points points)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Points));
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, points);
            stream.Flush();
            stream.Close();

            // MemoryStream.ToArray still returns the written bytes after Close.
            UnityEngine.PlayerPrefs.SetString(DATA_PATH, Utils.GetStringFromBytes(stream.ToArray()));
        }

        public static Points Load()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Points));

            string xml = UnityEngine.PlayerPrefs.GetString(DATA_PATH, string.Empty);
            if (!string.IsNullOrEmpty(xml))
            {
                MemoryStream stream = new MemoryStream(Utils.GetBytesArray(xml));
                stream.Flush();
                var settings = new XmlReaderSettings();
                // A null resolver stops the reader from fetching external resources that the XML
                // refers to.
                settings.XmlResolver = null;
                using (var reader = XmlReader.Create(stream, settings))
                {
                    return serializer.Deserialize(reader) as Points;
                }
            }
            // A new instance has levels set to null, and GetLevel creates the list on first use.
            return new Points();
        }

        public Level GetLevel(string name)
        {
            if (this.levels == null)
            {
                var level = new Level();
                level.name = name;
                this.levels = new List<Level>();
                levels.Add(level);
                return level;
            }
            else
            {
                var level = levels.Find(x => x.name == name);
                if (level == null)
                {
                    level = new Level();
                    level.name = name;
                    // A newly added level exists only in memory until Save is called with this
                    // instance.
                    this.levels.Add(level);
                }
                return level;
            }
        }
    }
}
