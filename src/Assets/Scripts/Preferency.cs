/*
 * Keeps the music and effects volumes as XML text in PlayerPrefs and exposes them as properties.
 * Start loads the stored text, or on first run creates defaults of 0.7 each and saves them at
 * once. Each setter writes the new value straight back through SaveProperty, so no separate save
 * call is needed.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using Calretro.Game.Inputs.MusicSound.XML;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;

namespace Calretro.Game.Inputs.MusicSound {
    public class Preferency : SingleDontDestroy<Preferency>
    {
        /// <summary>
        /// Used only as the PlayerPrefs key, not as a file path.
        /// </summary>
        private static readonly string DATA_MUSIC_SOUND = "/Data/musicsound.xml";

        private Calretro.Game.Inputs.MusicSound.XML.MusicSound musicSound;
        public float volumeMusic
        {
            // Unlike volumeFX, this getter has no null check, so reading it before Start has
            // loaded the settings throws.
            get{ return musicSound.volume.music; }
            set {
                musicSound.volume.music = value;
                SaveProperty();
            }
        }

        public float volumeFX
        {
            get { return musicSound != null ? musicSound.volume.sound : 0; }
            set
            {
                musicSound.volume.sound = value;
                SaveProperty();
            }
        }

        public void Start()
        {
            LoadProperty();
        }

        public void SaveProperty()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Calretro.Game.Inputs.MusicSound.XML.MusicSound));

            // MemoryStream.ToArray still returns the written bytes after Close, which is why the
            // close can come before the read below.
            MemoryStream stream = new MemoryStream();

            serializer.Serialize(stream, musicSound);
            stream.Flush();

            stream.Close();

            PlayerPrefs.SetString(DATA_MUSIC_SOUND, Utils.GetStringFromBytes(stream.ToArray()));
        }

        private void LoadProperty()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Calretro.Game.Inputs.MusicSound.XML.MusicSound));

            var str = PlayerPrefs.GetString(DATA_MUSIC_SOUND, string.Empty);

            if (!string.IsNullOrEmpty(str))
            {
                MemoryStream stream = new MemoryStream(Utils.GetBytesArray(str));
                stream.Flush();

                // Malformed stored text makes Deserialize throw before the assignment, leaving
                // musicSound null.
                musicSound = serializer.Deserialize(stream) as Calretro.Game.Inputs.MusicSound.XML.MusicSound;

                stream.Close();
            }
            else
            {
                CreateDefaultProp();
                SaveProperty();
            }
        }

        private void CreateDefaultProp()
        {
            musicSound = new Calretro.Game.Inputs.MusicSound.XML.MusicSound();
            musicSound.volume = new Calretro.Game.Inputs.MusicSound.XML.Volume();
            musicSound.volume.music = 0.7f;
            musicSound.volume.sound = 0.7f;
        }
    }
}
