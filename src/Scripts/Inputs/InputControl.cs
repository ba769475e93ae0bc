/*
 * Holds the control settings of all players in one instance of a SingleDontDestroy subclass and
 * loads them when that instance wakes. Loading reads XML from PlayerPrefs under DATA_MAP, falls
 * back to the text of the Resources asset Data/controls, deserializes it into PropertyControls and
 * calls Initialize so each control caches its bindings. The joypad and keyboard properties pass
 * through to that object and return null or zero before it is loaded. actionPressed polls every
 * joystick, then every keyboard, to find which device pressed jump this frame, and the static
 * helpers report whether any control in a list shows a given input.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using Calretro.Game.Singleton;

namespace Calretro.Game.Inputs
{
    /// <summary>
    /// Controls of all players
    /// </summary>
    public class InputControl : SingleDontDestroy<InputControl>
    {
        #region Attributes

        /// <summary>
        /// Path of the data file
        /// </summary>
        public static readonly string DATA_MAP = "/Data/controls.xml";

        /// <summary>
        /// The joy pad control property
        /// </summary>
        public PropertyControl joypad
        {
            get
            {
                return property != null ? (property.joypad) : (null);
            }
        }

        /// <summary>
        /// The first keyboard
        /// </summary>
        public PropertyControl keyboardFirst
        {
            get
            {
                return property != null ? (property.keyboardFirst) : (null);
            }
        }

        /// <summary>
        /// Every keyboard
        /// </summary>
        public List<PropertyControl> keyboardAll
        {
            get
            {
                return property != null ? (property.keyboardAll) : (null);
            }
        }

        /// <summary>
        /// Count the number of keyboards
        /// </summary>
        public int keyboardsCount
        {
            get
            {
                return property != null ? (property.keyboardsCount): (0);
            }
        }

        /// <summary>
        /// Multi player control indicating who pressed jump button
        /// </summary>
        public MultiPlayerControl actionPressed
        {
            get
            {
                //search pad
                int joypadsCount = Input.GetJoystickNames().Length;
                for (int i = 0; i < joypadsCount; i++)
                {
                    // Builds a per-joystick button name by adding "_" and a 1-based index: if
                    // JoyJump is "Jump", the second pad (i = 1) is polled as "Jump_2". Those
                    // suffixed names have to exist in the input settings. Joysticks are checked
                    // before keyboards, so a pad wins when both press in the same frame.
                    if (Input.GetButtonDown(InputControl.instance.joypad.JoyJump + "_" + (i + 1).ToString()))
                        return new MultiPlayerControl(joypad, i);
                }

                //search keyboard
                PropertyControl pc = null;
                int keyboardsCount = this.keyboardsCount;
                for (int i = 0; i < keyboardsCount; i++)
                {
					// The returned index is the keyboard index here but the joystick index above,
					// so its meaning depends on which device answered.
					pc = Keyboard(i);

					if(pc != null)
					{
						if (pc.KeyJump != null)
						{
							if(Input.GetKeyDown(pc.KeyJump.Value))
								return new MultiPlayerControl(Keyboard(i), i);
						}
					}
                }

                // Null when no device pressed jump in this frame.
                return null;
            }
        }

        /// <summary>
        /// Serializer
        /// </summary>
        private XmlSerializer xmlDoc;
        private PropertyControls property;

        #endregion

        #region Class

        public override void Awake()
        {
            base.Awake();

            // Only the object registered as the instance loads the settings.
            if (instance == this)
                LoadProperty();
        }



        /// <summary>
        /// Get a keyboard by its index
        /// </summary>
        /// <param name="index">index of the keyboard</param>
        /// <returns>ProertyControl</returns>
        public PropertyControl Keyboard(int index)
        {
            return property.GetKeyboard(index);
        }

        /// <summary>
        /// Save property
        /// </summary>
        public void SaveProperty()
        {
            string xml = property.ToXML();
            // Saves under the same key LoadProperty reads, so the saved XML replaces the resource
            // default from then on.
            PlayerPrefs.SetString(DATA_MAP, xml);
        }

        /// <summary>
        /// Load property
        /// </summary>
        private void LoadProperty()
        {
            xmlDoc = new XmlSerializer(typeof(PropertyControls));

            // The resource fallback is loaded even when the preference exists, because a method
            // argument is evaluated before the call.
            string xml = PlayerPrefs.GetString(DATA_MAP, Resources.Load<TextAsset>("Data/controls").text);
            if (!string.IsNullOrEmpty(xml))
            {
                MemoryStream ms = new MemoryStream(Utils.GetBytesArray(xml));
                ms.Flush();
                property = (xmlDoc.Deserialize(ms)) as PropertyControls;
                ms.Close();

                // Without this step every control's Key and Joy properties stay unset and all
                // queries return false or zero.
                property.Initialize();
            }
        }

        /// <summary>
        /// True as soon as any control in the list reports up; an empty list gives false.
        /// </summary>
        public static bool IsKeyUp(List<PropertyControl> keys)
        {
            foreach (PropertyControl pc in keys)
            {
                if (pc.IsUp)
                    return true;
            }

            return false;
        }

        public static bool IsKeyDown(List<PropertyControl> keys)
        {
            foreach (PropertyControl pc in keys)
            {
                if (pc.IsDown)
                    return true;
            }

            return false;
        }

        public static bool IsKeyLeft(List<PropertyControl> keys)
        {
            foreach (PropertyControl pc in keys)
            {
                Vector3 v = pc.HorizontalDirection;
                // HorizontalDirection only yields -1, 0 or 1, so this threshold accepts any
                // leftward direction.
                if (v.x < -0.1f)
                    return true;
            }

            return false;
        }

        public static bool IsKeyRight(List<PropertyControl> keys)
        {
            foreach (PropertyControl pc in keys)
            {
                Vector3 v = pc.HorizontalDirection;
                // Same test for rightward: an x of 1 passes and 0 does not.
                if (v.x > 0.1)
                    return true;
            }

            return false;
        }

        public static bool IsKeyJump(List<PropertyControl> keys)
        {
            foreach (PropertyControl pc in keys)
            {
                if (pc.IsJump)
                    return true;
            }

            return false;
        }

        #endregion 
    }
}
