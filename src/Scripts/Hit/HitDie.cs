using UnityEngine;

namespace Calretro.Game.Hit
{
    public struct HitDie
    {
        #region Attributes

        /// <summary>
        /// GameObject of the explo != null when he continue to create
        /// </summary>
        public GameObject exploObject;
        /// <summary>
        /// position of the contact point
        /// </summary>
        public Vector2 position;
        public Quaternion rotation;
        /// <summary>
        /// delay before destroying
        /// </summary>
        public float time;
        /// <summary>
        /// hit msg when impact
        /// </summary>
        public HitMessage msg;

        #endregion

        #region Class

        /// <summary>
        /// Construction of HitDie
        /// </summary>
        /// <param name="eo">Explo egameObject</param>
        /// <param name="p">hit position</param>
        /// <param name="t">delay before destroying</param>
        /// <param name="m">hit Message</param>
        public HitDie(GameObject eo, Vector2 p, Quaternion r, float t, HitMessage m)
        {
            exploObject = eo;
            position = p;
            rotation = r;
            time = t;
            msg = m;
        } 

        #endregion

    } 
}
