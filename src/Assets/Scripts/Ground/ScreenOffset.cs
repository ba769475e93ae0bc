using UnityEngine;

using Calretro.Game.Unit;

namespace Calretro.Game.Ground
{
    /// <summary>
    /// Gère les passages miroirs
    /// </summary>
    public class ScreenOffset : MonoBehaviour
    {

        #region Classes

        /// <summary>
        /// Test l'objet Area
        /// </summary>
        [System.Serializable]
        public class InArea
        {
            /// <summary>
            /// Centre de la boite
            /// </summary>
            public Vector2 offsetCenter;
            /// <summary>
            /// Taille de la boite
            /// </summary>
            public Vector2 size;
        }

        [System.Serializable]
        public class Append
        {
            /// <summary>
            /// Emplacement sortie du personnage
            /// </summary>
            public Vector2 position;

            /// <summary>
            /// Indique si on doit inverser l'orientation horizontale du personnage
            /// </summary>
            public bool reverseX;

            /// <summary>
            /// Indique si on doit inverser l'orientation verticale du personnage
            /// </summary>
            public bool reverseY;
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Zone de détection du personnage à téléporter
        /// </summary>
        public InArea inArea;

        /// <summary>
        /// Paramètres d'apparition du personnage téléporté
        /// </summary>
        public Append appeardTo;
        /// <summary>
        /// Layers détecter par l'objet pour identifier le personnage à téléporter
        /// </summary>
        public string[] layers;

        private int layerUsed;

        #endregion

        #region Overrides

        private static readonly Color COLOR_CONNECT = new Color(0.5f, 0.5f, 0.0f, 0.45f);
        public void OnDrawGizmos()
        {
            Vector2 pos = transform.position;

            if (inArea != null)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireCube(pos + inArea.offsetCenter, new Vector3(inArea.size.x, inArea.size.y, 0.1f));
            }

            if (appeardTo != null)
            {
                Gizmos.color = COLOR_CONNECT;
                Gizmos.DrawCube(pos + appeardTo.position, new Vector3(inArea.size.x, inArea.size.y, 0.1f));
                Gizmos.DrawLine(pos, appeardTo.position + pos);

                Gizmos.color = Color.gray;
                Gizmos.DrawWireCube(pos + appeardTo.position, new Vector3(inArea.size.x, inArea.size.y, 0.1f));
            }
        }


        public void OnTeleport(Transform hit)
        {
            // vecteur entre la position du personnage et la position du miroir
            Vector2 vLocal = transform.position - hit.position;

            if(appeardTo.reverseX)
                vLocal.x *= -1;

            if(appeardTo.reverseY)
                vLocal.y *= -1;

            // position finale du personnage
            Vector2 targetPosition = (Vector2)transform.position + appeardTo.position;

            // on applique la position du personnage
            hit.position = (Vector3)(targetPosition - vLocal) + new Vector3(0, 0, hit.position.z);

            //on previent le game object qu'il a été téléporté
            UnitBase unitPlayer = hit.GetComponent<UnitBase>();
            if (unitPlayer != null)
                unitPlayer.OnTeleported();
        }

        // Use this for initialization
        public void Start()
        {

            layerUsed = LayersManager.GetLayerMask(layers);

            GameObject go = new GameObject("trigger point");
            go.layer = LayersManager.LAYER_INDEX_SCREEN_OFFSET_BULLET;

            go.transform.parent = transform;
            go.transform.localPosition = Vector3.zero;

            BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
            bc.isTrigger = true;
            bc.offset = inArea.offsetCenter;
			bc.size = inArea.size;
        }

        // Update is called once per frame
        public void Update()
        {
            Vector2 pos = transform.position;

            Collider2D c = Physics2D.OverlapArea(
                pos + inArea.offsetCenter - inArea.size * 0.5f,
                pos + inArea.offsetCenter + inArea.size * 0.5f,
                layerUsed);

            if (c != null)
                OnTeleport(c.transform);
        }

        #endregion
    }

}
