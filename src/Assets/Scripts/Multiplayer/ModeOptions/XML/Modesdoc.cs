/*
 * Keeps the options of every match type as one XML document in PlayerPrefs: Load deserializes it,
 * or starts empty when nothing is stored; GetMode finds or adds a type's entry, and Save writes
 * the whole list back under the same key.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Calretro.Game.Gui.Multiplayer.ModeOptions.XML
{
    /// <summary>
    /// The options of each match type, saved in PlayerPrefs.
    /// </summary>
    [XmlRoot("modes")]
    public class Modesdoc
    {
        public const string DATA_PATH = "/Data/modes.xml";

        [XmlElement("mode")]
        public List<Mode> modes = new List<Mode>();

        public static void Save(Modesdoc doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Modesdoc));
            MemoryStream stream = new MemoryStream();
            serializer.Serialize(stream, doc);
            stream.Close();

            // MemoryStream.ToArray still works after Close, so the serialized bytes can be read
            // here.
            UnityEngine.PlayerPrefs.SetString(DATA_PATH, Utils.GetStringFromBytes(stream.ToArray()));
        }

        public static Modesdoc Load()
        {
            string xml = UnityEngine.PlayerPrefs.GetString(DATA_PATH, string.Empty);
            if (string.IsNullOrEmpty(xml))
                return new Modesdoc();

            return new XmlSerializer(typeof(Modesdoc)).Deserialize(new MemoryStream(Utils.GetBytesArray(xml))) as Modesdoc;
        }

        /// <summary>
        /// The options of a match type; a type not saved yet gets the default options.
        /// </summary>
        public Mode GetMode(MatchTypes type)
        {
            var mode = modes.Find(x => x.type == type);
            if (mode == null)
            {
                mode = new Mode { type = type };
                // The new entry joins the list, so a later Save stores it even when no option was
                // changed.
                modes.Add(mode);
            }
            return mode;
        }
    }
}
