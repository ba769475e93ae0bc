/*
 * A component whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;
using Calretro;

namespace Calretro.Game.Gui.Units
{
    public class UIUnitFullscreen : MonoBehaviour
    {
        void Start()
        {

        }

        void Update()
        {

        }
    }
}
