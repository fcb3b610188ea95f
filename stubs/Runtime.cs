// Stand-in for the host program's runtime types that src/ uses; not the host's own code.
using System;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>
    /// Base of the host's wrappers. UnmanagedObject is a weak handle to this object: non-zero,
    /// distinct for each live object, and the stand-in's native side finds the object from it.
    /// </summary>
    public abstract class DisposableWrapper
    {
        private GCHandle m_handle;
        protected DisposableWrapper()
        {
            m_handle = GCHandle.Alloc(this, GCHandleType.Weak);
        }
        ~DisposableWrapper()
        {
            m_handle.Free();
        }
        public IntPtr UnmanagedObject { get { return GCHandle.ToIntPtr(m_handle); } }
        internal static DisposableWrapper FromUnmanagedObject(IntPtr unmanagedObject)
        {
            return (DisposableWrapper)GCHandle.FromIntPtr(unmanagedObject).Target;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class WrapperAttribute : Attribute
    {
        public WrapperAttribute(string wrappedClass)
        {
        }
    }
}
