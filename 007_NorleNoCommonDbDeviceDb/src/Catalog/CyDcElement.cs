using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// A named node of the catalog tree with its device-catalog resources. A resource the element
    /// lacks is looked up in its parent, so a die's fixed resources hold for all of its devices.
    /// </summary>
    internal class CyDcElement
    {
        private readonly IDictionary<CyDevCatRscs, CyDcResource> m_resources;

        internal CyDcElement(string name, CyDcElementContainer parent, IDictionary<CyDevCatRscs, CyDcResource> resources)
        {
            Name = name;
            Parent = parent;
            m_resources = resources ?? new Dictionary<CyDevCatRscs, CyDcResource>();
            if (parent != null)
            {
                parent.AddChild(this);
            }
        }

        public string Name { get; private set; }

        internal CyDcElementContainer Parent { get; private set; }

        /// <summary>
        /// The nearest element of type T above this one, or null.
        /// </summary>
        internal T GetAncestor<T>() where T : class
        {
            for (CyDcElement e = Parent; e != null; e = e.Parent)
            {
                T t = e as T;
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        public IEnumerable<CyDevCatRscs> GetResources()
        {
            IEnumerable<CyDevCatRscs> own = m_resources.Keys;
            return Parent == null ? own : own.Union(Parent.GetResources());
        }

        public bool HasResource(CyDevCatRscs rscType)
        {
            return GetResource(rscType) != null;
        }

        /// <summary>
        /// Returns null when neither this element nor an ancestor has the resource.
        /// </summary>
        public CyDcResource GetResource(CyDevCatRscs rscType)
        {
            CyDcResource rsc;
            if (m_resources.TryGetValue(rscType, out rsc))
            {
                return rsc;
            }
            return Parent == null ? null : Parent.GetResource(rscType);
        }
    }
}
