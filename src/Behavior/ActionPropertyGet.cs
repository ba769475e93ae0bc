using System.Reflection;
using UnityEngine;

namespace Calretro.Game.Behavior
{
    /// <summary>
    /// A property of the unit that a node reads while it behaves.
    /// </summary>
    public class ActionPropertyGet
    {
        public PropertyInfo propertyInfo;
        public MonoBehaviour mono;

        public ActionPropertyGet(PropertyInfo propertyInfo, MonoBehaviour mono)
        {
            this.propertyInfo = propertyInfo;
            this.mono = mono;
        }

        public override string ToString()
        {
            return propertyInfo.Name;
        }
    }
}
