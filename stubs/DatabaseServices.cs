// Stand-in for the host program's database types that src/ uses; not the host's own code.
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Entity : DisposableWrapper
    {
    }

    public class Viewport : DisposableWrapper
    {
    }

    public class DBObjectCollection : DisposableWrapper
    {
        internal readonly List<Entity> m_entities = new List<Entity>();
        public void Add(Entity value)
        {
            m_entities.Add(value);
        }
    }
}
