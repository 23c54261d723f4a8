using UnityEngine;

namespace libx
{
    /// <summary>
    /// Handle on a node of a transform tree; indexing gives the handle of a child by name or of
    /// a given node.
    /// </summary>
    public class TransContainer
    {
        private Transform m_trans;

        public TransContainer(Transform trans)
        {
            m_trans = trans;
        }

        public TransContainer this[string name]
        {
            get { return new TransContainer(m_trans.Find(name)); }
        }

        public TransContainer this[Transform trans]
        {
            get { return new TransContainer(trans); }
        }

        public TransContainer this[GameObject obj]
        {
            get { return new TransContainer(obj.transform); }
        }

        public Transform transform
        {
            get { return m_trans; }
        }

        public GameObject gameObject
        {
            get { return m_trans.gameObject; }
        }

        public Transform parent
        {
            get { return m_trans.parent; }
            set { m_trans.parent = value; }
        }

        public int layer
        {
            get { return m_trans.gameObject.layer; }
            set { m_trans.gameObject.layer = value; }
        }

        /// <summary>
        /// Sets the sorting layer of every renderer at and below the node.
        /// </summary>
        public int sortingLayerID
        {
            set
            {
                foreach (var renderer in m_trans.GetComponentsInChildren<Renderer>(true))
                {
                    renderer.sortingLayerID = value;
                }
            }
        }
    }
}
