/*
 * Describes one input device's bindings, read from XML as a list of PropertyKey entries plus a
 * type attribute, and turns live Unity Input state into direction and button queries. Initialize
 * must run after deserialization: it copies the bindings for the current Type out of keys into the
 * nullable KeyCode properties or the joystick axis and button names, and every query property
 * reads those cached values. Each query branches on Type: joy reads named axes and buttons, with
 * axis values cut off by DEAD_ZONE_RAW; any other value, including an unset Type, reads keyboard
 * keys and answers false or zero when the needed key is unbound. SetKeyKeyboard and SetKeyJoy edit
 * keys, and ToXML writes it back out.
 */
using System.Xml.Serialization;
using System.Xml;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Calretro.Game.Inputs
{
    /// <summary>
    /// Rpz control the Keys and Joy button and object PropertyController
    /// </summary>
    public class PropertyControl
    {
        #region Attributes

        /// <summary>
        /// Axis and button names as declared in Unity's input settings; Initialize assigns the
        /// vertical and horizontal ones to JoyVertical and JoyHorizontal for joy controls instead
        /// of reading them from keys.
        /// </summary>
        public static readonly string INPUT_VERTICAL = "Vertical";
        public static readonly string INPUT_HORIZONTAL = "Horizontal";
        public static readonly string INPUT_JUMP = "Jump";
        public static readonly string INPUT_FIRE = "Fire";
        public static readonly string INPUT_THROW = "Throw";

        /// <summary>
        /// Zone dead raw controller device
        /// </summary>
        public static readonly float DEAD_ZONE_RAW = 0.25f;

        /// <summary>
        /// Filled by XmlSerializer from each key child element; the Get and Set lookups take the
        /// first entry whose Type matches, so a later duplicate of the same type is never read or
        /// written.
        /// </summary>
        [XmlElement("key")]
        public List<PropertyKey> keys;
        /// <summary>
        /// KeyLeft
        /// </summary>
        public KeyCode? KeyLeft { get; set; }
        /// <summary>
        /// KeyRight
        /// </summary>
        public KeyCode? KeyRight { get; set; }
        /// <summary>
        /// KeyUp
        /// </summary>
        public KeyCode? KeyUp { get; set; }
        /// <summary>
        /// KeyDown
        /// </summary>
        public KeyCode? KeyDown { get; set; }
        /// <summary>
        /// KeyFire
        /// </summary>
        public KeyCode? KeyFire { get; set; }
        /// <summary>
        /// KeyJump
        /// </summary>
        public KeyCode? KeyJump { get; set; }
        /// <summary>
        /// KeyThrow
        /// </summary>
        public KeyCode? KeyThrow { get; set; }

        /// <summary>
        /// JoyFire
        /// </summary>
        public string JoyFire { get; set; }
        /// <summary>
        /// JoyJump
        /// </summary>
        public string JoyJump { get; set; }
        /// <summary>
        /// JoyThrow
        /// </summary>
        public string JoyThrow { get; set; }
        /// <summary>
        /// JoyHorizontal
        /// </summary>
        public string JoyHorizontal { get; set; }
        /// <summary>
        /// JoyVertical
        /// </summary>
        public string JoyVertical { get; set; }
        /// <summary>
        /// JoyBack
        /// </summary>
        public string JoyBack { get; set; }


        /// <summary>
        /// Backs both XmlType and Type and stays null until something sets it. XmlType reports null
        /// as the default ControlType, which is joy as the first enum member, while Type exposes
        /// the null itself, so the switches below send an unset control down the keyboard branch.
        /// </summary>
        private ControlType? _type;
        /// <summary>
        /// type
        /// </summary>
        [XmlAttribute("type")]
        public ControlType XmlType { get { return _type.GetValueOrDefault(); } set { _type = value; } }

        /// <summary>
        /// Hidden from the serializer so the type travels only through the XmlType attribute.
        /// </summary>
        [XmlIgnore]
        public ControlType? Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gives a digital direction: -1, 0 or 1 times Vector3.right. For joy, an axis of 0.6 gives
        /// 1, -0.6 gives -1 and -0.2 falls inside the dead zone and gives zero. On the keyboard the
        /// left key is tested first, so holding both keys gives -1.
        /// </summary>
        public virtual Vector3 HorizontalDirection
        {
            get
            {
                float value;
                switch (Type)
                {
                    case ControlType.joy:
                        value = Input.GetAxisRaw(JoyHorizontal);
                        return Vector3.right * (value < -DEAD_ZONE_RAW ? -1 : value > DEAD_ZONE_RAW ? 1 : 0);
                    default:
                        if (KeyLeft == null || KeyRight == null)
                            return Vector3.zero;
                        return Vector3.right * (Input.GetKey((KeyCode) KeyLeft) ? -1 : Input.GetKey((KeyCode) KeyRight) ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// For joy this uses the same threshold as HorizontalDirection, so it is true exactly when
        /// that direction is non-zero. On the keyboard it is true with both keys held, even though
        /// HorizontalDirection then reports left.
        /// </summary>
        public virtual bool IsMove
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        float value = Input.GetAxisRaw(JoyHorizontal);
                       return Mathf.Abs(value) > DEAD_ZONE_RAW;
                    default:
                        if (KeyLeft == null || KeyRight == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyLeft) || Input.GetKey((KeyCode) KeyRight);
                }
            }
        }

        /// <summary>
        /// A negative vertical axis counts as down here; for example -0.3 passes the -0.25
        /// threshold and returns true.
        /// </summary>
        public virtual bool IsDown
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        float value = Input.GetAxisRaw(JoyVertical);
                        return value < -DEAD_ZONE_RAW;
                    default:
                        if (KeyDown == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyDown);
                }
            }
        }

        /// <summary>
        /// Mirror of IsDown: a vertical axis above 0.25 counts as up.
        /// </summary>
        public virtual bool IsUp
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        float value = Input.GetAxisRaw(JoyVertical);
                        return value > DEAD_ZONE_RAW;
                    default:
                        if (KeyUp == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyUp);
                }
            }
        }

        /// <summary>
        /// Reports the held state, so it stays true on every frame the button is down;
        /// IsJumpPressDown reports only the first frame.
        /// </summary>
        public virtual bool IsJump
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButton(JoyJump);
                    default:
                        if (KeyJump == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyJump);
                }
            }
        }

        public virtual bool IsThrow
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButton(JoyThrow);
                    default:
                        if (KeyThrow == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyThrow);
                }
            }
        }

        public virtual bool IsShoot
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButton(JoyFire);
                    default:
                        if (KeyFire == null)
                            return false;
                        return Input.GetKey((KeyCode) KeyFire);
                }
            }
        }

        /// <summary>
        /// The keyboard branch is fixed to Escape rather than read from keys, so a back binding is
        /// only used when Type is joy.
        /// </summary>
        public virtual bool IsBack
        {
            get
            {
                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButton(JoyBack);
                    default:
                        return Input.GetKey(KeyCode.Escape);
                }
            }
        }

        /// <summary>
        /// always pressed down
        /// </summary>
        public virtual bool IsJumpPressDown
        {
            // GetButtonDown and GetKeyDown are true only in the frame the press begins, which
            // keeps one-shot actions from repeating while the button is held.
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButtonDown(JoyJump);
                    default:
                        if (KeyJump == null)
                            return false;
                        return Input.GetKeyDown((KeyCode) KeyJump);
                }
            }
        }

        /// <summary>
        /// always pressed down
        /// </summary>
        public virtual bool IsThrowPressDown
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButtonDown(JoyThrow);
                    default:
                        if (KeyThrow == null)
                            return false;
                        return Input.GetKeyDown((KeyCode) KeyThrow);
                }
            }
        }

        /// <summary>
        /// always pressed down
        /// </summary>
        public virtual bool IsShootPressDown
        {
            get
            {

                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButtonDown(JoyFire);
                    default:
                        if (KeyFire == null)
                            return false;

                        return Input.GetKeyDown((KeyCode) KeyFire);
                }
            }
        }

        /// <summary>
        /// always pressed down
        /// </summary>
        public virtual bool IsBackPressDown
        {
            get
            {
                switch (Type)
                {
                    case ControlType.joy:
                        return Input.GetButtonDown(JoyBack);
                    default:
                        return Input.GetKeyDown(KeyCode.Escape);
                }
            }
        }

        #endregion 

        #region Method

        /// <summary>
        /// Initialize the control
        /// </summary>
        public void Initialize()
        {
            // Only the fields of the current type are filled; the bindings of the other device
            // kind keep whatever they held before.
            switch (Type)
                {
                    case ControlType.joy:

                        JoyHorizontal = INPUT_HORIZONTAL;
                        JoyVertical   = INPUT_VERTICAL;

                    JoyFire = GetKeyJoy(PropertyKey.KeyType.fire);
                    JoyJump = GetKeyJoy(PropertyKey.KeyType.jump);
                    JoyThrow = GetKeyJoy(PropertyKey.KeyType.gunThrow);
                    JoyBack = GetKeyJoy(PropertyKey.KeyType.back);

                        break;
                    default:

                    KeyLeft = GetKeyKeyboard(PropertyKey.KeyType.left);
                    KeyRight = GetKeyKeyboard(PropertyKey.KeyType.right);
                    KeyUp = GetKeyKeyboard(PropertyKey.KeyType.up);
                    KeyDown = GetKeyKeyboard(PropertyKey.KeyType.down);
                    KeyJump = GetKeyKeyboard(PropertyKey.KeyType.jump);
                    KeyFire = GetKeyKeyboard(PropertyKey.KeyType.fire);
                    KeyThrow = GetKeyKeyboard(PropertyKey.KeyType.gunThrow);
                    break;
            }
        }

        /// <summary>
        /// Get the key assigned to the correspond input in the keyboard
        /// </summary>
        /// <param name="type">PropertyKey.KeyType from PropertyKey class</param>
        /// <returns>KeyCode</returns>
        public KeyCode? GetKeyKeyboard(PropertyKey.KeyType type)
        {
            // Find returns the first matching entry or null when none matches.
            PropertyKey p = keys.Find(x => x.Type == type);
            if (p != null)
                return p.KeyValue;

            return null;
        }

        /// <summary>
        /// Get the key assigned to the correspond input in the joypad
        /// </summary>
        /// <param name="type">PropertyKey.KeyType from PropertyKey class</param>
        /// <returns>string</returns>
        public String GetKeyJoy(PropertyKey.KeyType type)
        {
            PropertyKey p = keys.Find(x => x.Type == type);
            if (p != null)
                return p.joyButton;

            // A missing joy binding leaves the button name null.
            return null;
        }

        /// <summary>
        /// Set the key to an input in the keyboard (used for configuration)
        /// </summary>
        /// <param name="type">PropertyKey.KeyType from PropertyKey class</param>
        /// <param name="value">KeyCode</param>
        public void SetKeyKeyboard(PropertyKey.KeyType type, KeyCode? value)
        {
            // With no matching entry nothing happens and no entry is added. The cached Key
            // properties change only when Initialize runs again.
            PropertyKey p = keys.Find(x => x.Type == type);
            if (p != null)
                p.KeyValue = value;
        }

        /// <summary>
        /// Set the key to an input in the joypad (used for configuration)
        /// </summary>
        /// <param name="type">PropertyKey.KeyType from PropertyKey class</param>
        /// <param name="value">string</param>
        public void SetKeyJoy(PropertyKey.KeyType type, string value)
        {
            // Same rule as SetKeyKeyboard: only an existing entry is changed, and the Joy
            // properties pick it up on the next Initialize.
            PropertyKey p = keys.Find(x => x.Type == type);
            if (p != null)
                p.joyButton = value;
        }

        /// <summary>
        /// convert to and XML string
        /// </summary>
        /// <returns>string</returns>
        public string ToXML()
        {
            // Requires Type to be set, since Type.Value throws InvalidOperationException when it
            // is null. Each key writes its own element, given the control type.
            string val = string.Format("   <control type=\"{0}\">\n", Type.Value.ToString());
            foreach (PropertyKey pk in this.keys)
            {
                val += pk.ToXML(Type.Value);
            }
            return val + "   </control>\n";
        }

        /// <summary>
        /// XmlEnum maps the attribute text "joy" and "key" onto these members.
        /// </summary>
        public enum ControlType
        {
            [XmlEnum("joy")]
            joy,
            [XmlEnum("key")]
            key
        }


        #endregion

        /// <summary>
        /// Lets callers test a control with if (pc); ReferenceEquals skips any overloaded equality,
        /// so this is true for any non-null instance.
        /// </summary>
        public static implicit operator bool(PropertyControl pc)
        {
            return !ReferenceEquals(pc, null);
        }
    }
}
