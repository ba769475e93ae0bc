/*
 * Holds the control bindings read from an XML document with a "controls" root and one "control"
 * element per device, and writes them back as XML. Initialize must run after loading: it
 * initializes each control, picks the joypad and the first keyboard entry, and counts the
 * keyboards. keyboardAll builds a cached list of key-type controls on first read. PropertyKey
 * binds one game action to a keyboard key or joypad button, maps nullable values to the XML
 * attributes, and decides which keys may be bound.
 */
using Calretro.Game.Inputs.MusicSound.XML;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Inputs { 
    [XmlRoot("controls")]
    public class PropertyControls
    {
        [XmlElement("control")]
        public List<PropertyControl> controls;

        [XmlIgnore]
        private List<PropertyControl> _keyboardAll;

        [XmlIgnore]
        public PropertyControl joypad { get; private set; }
        [XmlIgnore]
        public PropertyControl keyboardFirst { get; private set; }

        [XmlIgnore]
        public List<PropertyControl> keyboardAll
        {
            get {

                if (_keyboardAll == null || _keyboardAll.Count < 0)
                {
                    _keyboardAll = new List<PropertyControl>();

                    // The filtered list is cached after the first read, so controls added to the
                    // list later are not included.
                    foreach (PropertyControl cont in controls)
                    {
                        if (cont.Type == PropertyControl.ControlType.key)
                        {
                            _keyboardAll.Add(cont);
                        }
                    }
                }

                return _keyboardAll;
            }
        }
        [XmlIgnore]
        public int keyboardsCount { get; private set; }

        /// <summary>
        /// If several joy entries exist, the last one is kept as joypad. Every entry that is not
        /// joy is counted as a keyboard, and the first of them becomes keyboardFirst.
        /// </summary>
        public void Initialize()
        {
            keyboardsCount = 0;
            foreach (PropertyControl cont in controls)
            {
                cont.Initialize();

                if (cont.Type == PropertyControl.ControlType.joy)
                {
                    joypad = cont;
                }
                else {

                    if (keyboardFirst == null)
                        keyboardFirst = cont;
                        
                    keyboardsCount++;
                }
            }
        }

        public PropertyControl GetKeyboard(int i)
        {
            // Indexes at or past the end return null instead of throwing.
            if (i >= keyboardAll.Count)
            {
                return null;
            }
            return keyboardAll[i];
        }

        /// <summary>
        /// Builds the text by hand: the XML declaration and root element are written here, and each
        /// control appends its own markup.
        /// </summary>
        public string ToXML()
        {
            string tmp = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<controls xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\n";

            foreach (PropertyControl cont in controls)
            {
                tmp += cont.ToXML();
            }

            return tmp + "</controls>";
        }
    }

    public class PropertyKey {

        public enum KeyType {
            [XmlEnum("fire")]
            fire,
            [XmlEnum("jump")]
            jump,
            [XmlEnum("throw")]
            gunThrow,
            [XmlEnum("up")]
            up,
            [XmlEnum("down")]
            down,
            [XmlEnum("left")]
            left,
            [XmlEnum("right")]
            right,
            [XmlEnum("back")]
            back
        }

        [XmlAttribute("joyButton")]
        public string joyButton;

        /// <summary>
        /// Kept nullable so code can tell an unset action apart from the first enum value.
        /// </summary>
        private KeyType? _type;

        [XmlIgnore]
        public KeyType? Type {
            get { return _type; }
            set {_type = value; }
        }

        /// <summary>
        /// Serializer-facing view of Type. An unset type is written as the default value, fire.
        /// </summary>
        [XmlAttribute("type")]
        public KeyType XmlType { get { return _type.GetValueOrDefault(); } set { _type = value; } }

        private KeyCode? _keyValue;

        [XmlIgnore]
        public KeyCode? KeyValue {
            get { return _keyValue; }
            set { _keyValue = value; }
        }

        [XmlAttribute("keyValue")]
        public string XmlKeyValue {
            get { return _keyValue.HasValue ? _keyValue.Value.ToString() : null; }
            // Parses the name as a KeyCode. A name that does not match throws, which makes loading
            // the XML fail.
            set { _keyValue = (KeyCode)System.Enum.Parse(typeof(KeyCode), value); }
        }

        /// <summary>
        /// Returns false for a missing key and for Escape, F1 to F15, the lock keys, Print, Pause,
        /// Delete and End. Return is allowed only when enter is true, and every other key is
        /// allowed. For example, IsKeyAllowed(KeyCode.Return) is false, but with enter true it is
        /// true.
        /// </summary>
        public static bool IsKeyAllowed(KeyCode? key, bool enter = false)
        {

            if (!key.HasValue)
            {
                return false;
            }
            switch(key.Value){
                case KeyCode.Escape:
                case KeyCode.F1:
                case KeyCode.F2:
                case KeyCode.F3:
                case KeyCode.F4:
                case KeyCode.F5:
                case KeyCode.F6:
                case KeyCode.F7:
                case KeyCode.F8:
                case KeyCode.F9:
                case KeyCode.F10:
                case KeyCode.F11:
                case KeyCode.F12:
                case KeyCode.F13:
                case KeyCode.F14:
                case KeyCode.F15:
                case KeyCode.Numlock:
                case KeyCode.Print:
                case KeyCode.ScrollLock:
                case KeyCode.Pause:
                case KeyCode.CapsLock:
                    return false;
                case KeyCode.Return:
                    return enter;
                case KeyCode.Delete:
                case KeyCode.End:
                    return false;
            }

            return true;
        }

        public string ToXML(PropertyControl.ControlType t)
        {
            // Type must be set, because Value on an empty nullable throws. gunThrow is written as
            // "throw" to match its XmlEnum name, so the file reads back the same way.
            string typeName = Type.Value == KeyType.gunThrow ? "throw" : Type.Value.ToString();
            bool joyType = t == PropertyControl.ControlType.joy;
            string joykey = string.Empty;
            // Joy controls write joyButton, while keyboard controls write keyValue only when a key
            // is set. A jump key bound to Space gives: <key type="jump" keyValue="Space" />.
            if (joyType)
            {
                joykey = string.Format("joyButton=\"{0}\"", joyButton);
            }
            else if (KeyValue.HasValue)
            {
                joykey = string.Format("keyValue=\"{0}\"", KeyValue.Value.ToString());
            }

            return string.Format("      <key type=\"{0}\" {1} />\n", typeName, joykey);
        }

        /// <summary>
        /// Lets callers test a PropertyKey with if (key). Because no equality operator is
        /// overloaded, the comparison inside is a plain reference check.
        /// </summary>
        public static implicit operator bool(PropertyKey key)
        {
            return key != null;
        }
    }
}
