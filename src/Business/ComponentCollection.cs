/*
 * Keeps components in an ArrayList in the order they are added and gives count, index and
 * enumeration over it. Add and Clear always succeed. This Add(IComponent) is an overload beside
 * the base Add(), which saves through the data store.
 */
using System.Collections;

namespace Welririx.Core.Business
{
    /// <summary>
    /// A plain collection of components.
    /// </summary>
    public class ComponentCollection : Component, IComponentCollection
    {
        private ArrayList m_alItems = new ArrayList();

        public Result Add(IComponent p_objComponent)
        {
            // ArrayList accepts null and duplicates alike.
            this.m_alItems.Add(p_objComponent);
            return Result.Success;
        }

        public Result Clear()
        {
            this.m_alItems.Clear();
            return Result.Success;
        }

        public int Count
        {
            get
            {
                return this.m_alItems.Count;
            }
        }

        /// <summary>
        /// An index outside 0 to Count - 1 throws from the ArrayList.
        /// </summary>
        public IComponent this[int p_iIndex]
        {
            get
            {
                return (IComponent)this.m_alItems[p_iIndex];
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_alItems.GetEnumerator();
        }
    }
}
