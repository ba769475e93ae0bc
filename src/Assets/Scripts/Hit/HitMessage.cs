using UnityEngine;

namespace Calretro.Game.Hit
{
    /// <summary>
    /// Message giving who touch;
    /// </summary>
    public class HitMessage
    {
        #region Attributes

        /// <summary>
        /// Speed x and Speed y of the GameObject mover
        /// </summary>
        public Vector2 Speed
        {
            get;
            private set;
        }

        /// <summary>
        /// Touch position
        /// </summary>
        public Vector2 Point
        {
            get; 
            private set;
        }

        /// <summary>
        /// Degat of the attack
        /// </summary>
        public int Power
        {
            get;
            private set;
        }

        /// <summary>
        /// GameObject giving the WallMessage
        /// </summary>
        public GameObject Sender
        {
            get;
            private set;
        }

        /// <summary>
        /// Level of the power of the sender
        /// </summary>
        public float Force
        {
            get;
            private set;
        }

        /// <summary>
        /// Kind of hit
        /// </summary>
        public HitType Hit
        {
            get;
            private set;
        }

        /// <summary>
        /// It's not null when we need to know who is the real sender
        /// by example sender of bullet is gronund checker
        /// </summary>
        public GameObject ParentSender
        {
            get;
            private set;
        }

        #endregion 

        #region Class

        /// <summary>
        /// Construction of the WallMessage
        /// </summary>
        /// <param name="speed">Speed of the GameObject giving this WallMessage</param>
        /// <param name="position">Position of the contact point</param>
        /// <param name="power">Power giving this WallMessage</param>
        /// <param name="sender">GameObject Giving the WallMessage</param>
        /// <param name="force">Kind of force</param>
        /// <param name="hit">Kind of hit</param>
        public HitMessage(Vector2 speed, Vector2 position, int power, GameObject sender, float force, HitType hit)
        {
            this.Speed = speed;
            this.Point = position;
            this.Power = power;
            this.Sender = sender;
            this.Force = force;
            this.Hit = hit;

            ParentSender = null;
        }

        /// <summary>
        /// Construction of the WallMessage
        /// </summary>
        /// <param name="speed">Speed of the GameObject giving this WallMessage</param>
        /// <param name="position">Position of the contact point</param>
        /// <param name="power">Power giving this WallMessage</param>
        /// <param name="sender">GameObject Giving the WallMessage</param>
        /// <param name="force">Kind of force</param>
        /// <param name="hit">Kind of hit</param>
        /// <param name="parentSender">parent of the sender</param>
        public HitMessage(Vector2 speed, Vector2 position, int power, GameObject sender, float force, HitType hit, GameObject parentSender)
        {
            this.Speed = speed;
            this.Point = position;
            this.Power = power;
            this.Sender = sender;
            this.Force = force;
            this.Hit = hit;

            ParentSender = parentSender;
        }

        /// <summary>
        /// Empty construction
        /// </summary>
        public HitMessage() : this(Vector2.zero, Vector2.zero, 0, null, 0, HitType.Standard)
        {
        } 

        /// <summary>
        /// used to copy a WallMessage
        /// </summary>
        /// <param name="hm">WallMessage who giving is copy</param>
        public HitMessage(HitMessage hm)
            : this(hm.Speed, hm.Point, hm.Power, hm.Sender, hm.Force, hm.Hit, hm.ParentSender)
        {
        } 

        #region Define a wall message

        /// <summary>
        /// Define the speed
        /// </summary>
        /// <param name="v">Speed of the GameObject giving this WallMessage</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetSpeed(Vector2 v)
        {
            this.Speed = v;
            return this;
        }

        /// <summary>
        /// Define the point of contact
        /// </summary>
        /// <param name="v">Position of the contact point</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetPoint(Vector2 v)
        {
            this.Point = v;
            return this;
        }

        /// <summary>
        /// Define the power of impact
        /// </summary>
        /// <param name="v">Power giving this WallMessage</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetPower(int v)
        {
            this.Power = v;
            return this;
        }

        /// <summary>
        /// Define the Gameobject who is the sender
        /// </summary>
        /// <param name="g">GameObject Giving the WallMessage</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetSender(GameObject g)
        {
            this.Sender = g;
            return this;
        }


        /// <summary>
        /// Define the Force
        /// </summary>
        /// <param name="v">Force</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetForce(float v)
        {
            this.Force = v;
            return this;
        }

        /// <summary>
        /// Define the hit category
        /// </summary>
        /// <param name="h">Kind of Hit</param>
        /// <returns>WallMessage</returns>
        public HitMessage SetHit(HitType h)
        {
            this.Hit = h;
            return this;
        }

        /// <summary>
        /// OPTION, require if parentSender != sender
        /// </summary>
        /// <param name="parentSender">parent of the sender</param>
        /// <returns>HitMessage</returns>
        public HitMessage SetParentSender(GameObject parentSender)
        {
            this.ParentSender = parentSender;

            return this;
        }

        #endregion

        #endregion
    }

}
