/*
 * Wraps a native collector and a native engine in disposable managed classes. Each constructor
 * allocates native memory through Module1, builds the object in place, and keeps the pointer in
 * m_imp until Dispose destroys it. Entities, entity collections and viewports reach native code as
 * the UnmanagedObject pointers of their DisposableWrapper wrappers, so native calls get raw
 * pointers rather than managed objects. The other types support the module itself: exceptions that
 * record a load failure with an optional nested failure, and a singleton stack of handlers run at
 * domain unload or process exit. Fixed-size struct declarations supply the sizeof values used for
 * native allocation.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.HLR
{
    /// <summary>
    /// Owns one native collector object for its lifetime; the collector's methods forward to native
    /// code through GetImpObj.
    /// </summary>
    public class AcMgHlrCollector : System.IDisposable
    {
        /// <summary>
        /// Native pointer to the constructed collector. It is zero when allocation returned null
        /// and after DestroyImp, so it must be checked before use.
        /// </summary>
        private System.IntPtr m_imp;
        public System.IntPtr UnmanagedObject { get { System.GC.KeepAlive(this); return m_imp; } }
        /// <summary>
        /// Returns m_imp as a typed pointer, keeping the wrapper reachable around the read so it
        /// cannot be collected while the pointer is being taken.
        /// </summary>
        internal unsafe AsdkHlrCollector* GetImpObj() { System.GC.KeepAlive(this); AsdkHlrCollector* value = (AsdkHlrCollector*)m_imp.ToPointer(); System.GC.KeepAlive(this); return value; }
        /// <summary>
        /// Passes the collection's native pointer and the flag, marshalled as a one-byte bool,
        /// straight to the native constructor. A null entities argument throws before construction,
        /// and the finally block then frees the allocation.
        /// </summary>
        public unsafe AcMgHlrCollector(Autodesk.AutoCAD.DatabaseServices.DBObjectCollection entities, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] System.Boolean deleteInDestructor)
        {
            // Allocates raw native storage of sizeof(AsdkHlrCollector) bytes, which the struct's
            // Size attribute fixes at 88.
            AsdkHlrCollector* memory = (AsdkHlrCollector*)Module1.@new((ulong)sizeof(AsdkHlrCollector));
            bool nativeObjectCreated = false;
            AsdkHlrCollector* retvalue;
            try
            {
                if (memory != null)
                {
                    System.IntPtr impentities = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)entities).UnmanagedObject;
                    retvalue = Module1.ConstructHlrCollector(memory, (NativeObjectArray*)impentities.ToPointer(), deleteInDestructor);
                }
                else
                {
                    retvalue = null;
                }
                // Set only after construction returns. If the cast, the property read or the
                // native constructor throws, the finally block frees the raw memory so it does not
                // leak.
                nativeObjectCreated = true;
            }
            finally
            {
                // A null allocation still counts as created, so delete is skipped and m_imp ends
                // up zero.
                if (!nativeObjectCreated)
                {
                    Module1.delete(memory, (ulong)sizeof(AsdkHlrCollector));
                }
            }
            m_imp = (System.IntPtr)retvalue;
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Same allocate, construct and free-on-throw sequence as the constructor above, but
        /// without an entity collection.
        /// </summary>
        public unsafe AcMgHlrCollector()
        {
            AsdkHlrCollector* memory = (AsdkHlrCollector*)Module1.@new((ulong)sizeof(AsdkHlrCollector));
            bool nativeObjectCreated = false;
            AsdkHlrCollector* retvalue;
            try
            {
                if (memory != null)
                {
                    retvalue = Module1.ConstructHlrCollector(memory);
                }
                else
                {
                    retvalue = null;
                }
                nativeObjectCreated = true;
            }
            finally
            {
                if (!nativeObjectCreated)
                {
                    Module1.delete(memory, (ulong)sizeof(AsdkHlrCollector));
                }
            }
            m_imp = (System.IntPtr)retvalue;
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Destroys the native collector and zeroes m_imp, so a second Dispose finds a null pointer
        /// and does nothing.
        /// </summary>
        private unsafe void DestroyImp()
        {
            AsdkHlrCollector* imp = GetImpObj();
            if (imp != null)
            {
                Module1.DestroyHlrCollector(imp);
                m_imp = System.IntPtr.Zero;
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Hands the entity's native pointer, not the managed Entity, to the collector. A null pEnt
        /// throws before any native call.
        /// </summary>
        public unsafe void addEntity(Autodesk.AutoCAD.DatabaseServices.Entity pEnt)
        {
            System.IntPtr impPEnt = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)pEnt).UnmanagedObject;
            Module1.HlrCollectorAddEntity(GetImpObj(), (AcDbEntity*)impPEnt.ToPointer());
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Mirrors addEntity, passing the same kind of native entity pointer for removal.
        /// </summary>
        public unsafe void removeEntity(Autodesk.AutoCAD.DatabaseServices.Entity pEnt)
        {
            System.IntPtr impPEnt = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)pEnt).UnmanagedObject;
            Module1.HlrCollectorRemoveEntity(GetImpObj(), (AcDbEntity*)impPEnt.ToPointer());
            System.GC.KeepAlive(this);
        }
        public unsafe void clear()
        {
            Module1.HlrCollectorClear(GetImpObj());
            System.GC.KeepAlive(this);
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Native cleanup runs only for an explicit Dispose; the class has no finalizer, so an
            // undisposed wrapper gets no native cleanup from this class.
            if (disposing)
            {
                DestroyImp();
            }
        }
        /// <summary>
        /// Disposing twice destroys the native object only once, because DestroyImp clears m_imp
        /// the first time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }
    }
    public partial class AcMgHlrEngine : System.IDisposable
    {
        private System.IntPtr m_imp;
        public System.IntPtr UnmanagedObject { get { System.GC.KeepAlive(this); return m_imp; } }
        internal unsafe AsdkHlrEngine* GetImpObj() { System.GC.KeepAlive(this); AsdkHlrEngine* value = (AsdkHlrEngine*)m_imp.ToPointer(); System.GC.KeepAlive(this); return value; }
        /// <summary>
        /// Builds the engine around the viewport's native pointer; ctrl is passed unchanged as a
        /// plain int.
        /// </summary>
        public unsafe AcMgHlrEngine(Autodesk.AutoCAD.DatabaseServices.Viewport pViewport, System.Int32 ctrl)
        {
            AsdkHlrEngine* memory = (AsdkHlrEngine*)Module1.@new((ulong)sizeof(AsdkHlrEngine));
            bool nativeObjectCreated = false;
            AsdkHlrEngine* retvalue;
            try
            {
                if (memory != null)
                {
                    System.IntPtr impPViewport = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)pViewport).UnmanagedObject;
                    retvalue = Module1.ConstructHlrEngine(memory, (AcDbViewport*)impPViewport.ToPointer(), ctrl);
                }
                else
                {
                    retvalue = null;
                }
                nativeObjectCreated = true;
            }
            finally
            {
                if (!nativeObjectCreated)
                {
                    Module1.delete(memory, (ulong)sizeof(AsdkHlrEngine));
                }
            }
            m_imp = (System.IntPtr)retvalue;
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Builds the engine from ctrl alone, with the same free-on-throw handling of the raw
        /// allocation.
        /// </summary>
        public unsafe AcMgHlrEngine(System.Int32 ctrl)
        {
            AsdkHlrEngine* memory = (AsdkHlrEngine*)Module1.@new((ulong)sizeof(AsdkHlrEngine));
            bool nativeObjectCreated = false;
            AsdkHlrEngine* retvalue;
            try
            {
                if (memory != null)
                {
                    retvalue = Module1.ConstructHlrEngine(memory, ctrl);
                }
                else
                {
                    retvalue = null;
                }
                nativeObjectCreated = true;
            }
            finally
            {
                if (!nativeObjectCreated)
                {
                    Module1.delete(memory, (ulong)sizeof(AsdkHlrEngine));
                }
            }
            m_imp = (System.IntPtr)retvalue;
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Static, so no instance is kept alive. Both wrappers' native pointers are read first, and
        /// a null pVp throws before pEnt is touched.
        /// </summary>
        public static unsafe void cleanHlrCache(Autodesk.AutoCAD.DatabaseServices.Entity pEnt, Autodesk.AutoCAD.DatabaseServices.Viewport pVp)
        {
            System.IntPtr impVp = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)pVp).UnmanagedObject;
            System.IntPtr impPEnt = ((Autodesk.AutoCAD.Runtime.DisposableWrapper)pEnt).UnmanagedObject;
            Module1.HlrEngineCleanHlrCache((AcDbEntity*)impPEnt.ToPointer(), (AcDbViewport*)impVp.ToPointer());
        }
        /// <summary>
        /// Overload that calls the native cache clean with no entity or viewport.
        /// </summary>
        public static unsafe void cleanHlrCache()
        {
            Module1.HlrEngineCleanHlrCache();
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DestroyImp();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }
    }
    public delegate void Delegate_AcadCallback(int A_0);
    public delegate void Delegate_AcisCallback(int A_0);
    public delegate void Delegate_AhlCallback(int A_0);
    /// <summary>
    /// Each member is a distinct power of two, so values can be combined bitwise. For example,
    /// Project | Entity gives 5.
    /// </summary>
    [Autodesk.AutoCAD.Runtime.WrapperAttribute("AsdkHlrControl")]
    public enum HlrControl : int
    {
        Project = 1,
        ShowAll = 2,
        Entity = 4,
        Block = 8,
        Subentity = 16,
        HideTangents = 32,
        Cleanup = 64,
        Isolines = 128,
        Unite = 256,
        Reuse = 512,
        Progress = 1024,
        HandlePoints = 2048,
        ProcessAll = 4096,
        HonorInternals = 8192,
        MeshSilhouettes = 16384,
        SingleCacheVp = 32768,
    }
    /// <summary>
    /// Sequential values rather than bit flags, so a value names exactly one state.
    /// </summary>
    [Autodesk.AutoCAD.Runtime.WrapperAttribute("AsdkHlrData::Visibility")]
    public enum Visibility : int
    {
        Visible = 0,
        Hidden = 1,
        Occluded = 2,
        InternallyHidden = 3,
        Undefined = 4,
    }
}
namespace CrtImplementationDetails
{
    [System.Serializable]
    internal class ModuleLoadException : System.Exception
    {
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        public ModuleLoadException(string message, System.Exception innerException) : base(message, innerException) { }
        public ModuleLoadException(string message) : base(message) { }
        /// <summary>
        /// Message text for a failure that occurs while an earlier load failure is being handled.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
    }
}
namespace CrtImplementationDetails
{
    [System.Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Placeholders are filled in the order type, message, primary (inner) exception text and
        /// nested exception text.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // Reads the nested exception under the same key that GetObjectData writes; the two
            // keys must match for a round trip.
            NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
        }
        public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }
        public System.Exception NestedException { get; set; }
        /// <summary>
        /// Null message or exceptions become empty strings, so the formatted text always has all
        /// four sections.
        /// </summary>
        public override string ToString()
        {
            string nestedText = (NestedException != null ? NestedException.ToString() : string.Empty);
            string innerText = (InnerException != null ? InnerException.ToString() : string.Empty);
            return string.Format(formatString, GetType(), Message ?? string.Empty, innerText ?? string.Empty, nestedText ?? string.Empty);
        }
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("NestedException", NestedException, typeof(System.Exception));
        }
    }
}
namespace CrtImplementationDetails
{
    /// <summary>
    /// A Stack of EventHandler delegates that the single instance runs when the domain unloads or
    /// the process exits.
    /// </summary>
    internal class ModuleUninitializer : System.Collections.Stack
    {
        static object _lock = new object();
        internal static ModuleUninitializer _ModuleUninitializer;
        [System.Security.SecuritySafeCritical]
        internal void AddHandler(System.EventHandler handler)
        {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                // Pushes and runs share one static lock, so a handler cannot be added while the
                // stack is being run.
                System.Threading.Monitor.Enter(_lock, ref lockTaken);
                // Prepares the handler in advance so it can run inside the constrained unload
                // path.
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_lock);
                }
            }
        }
        [System.Security.SecuritySafeCritical]
        private ModuleUninitializer()
        {
            System.EventHandler handler = SingletonDomainUnload;
            System.AppDomain.CurrentDomain.DomainUnload += handler;
            System.AppDomain.CurrentDomain.ProcessExit += handler;
        }
        [System.Security.SecurityCritical]
        static ModuleUninitializer() { _ModuleUninitializer = new ModuleUninitializer(); }
        [System.Security.SecurityCritical]
        [System.Runtime.ConstrainedExecution.PrePrepareMethod]
        private void SingletonDomainUnload(object source, System.EventArgs arguments)
        {
            bool lockTaken = false;
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
                System.Threading.Monitor.Enter(_lock, ref lockTaken);
                // Stack enumeration runs from the top, so handlers run in reverse order of
                // registration. The stack is not popped, so every handler stays registered.
                System.Collections.IEnumerator enumerator = this.GetEnumerator();
                try
                {
                    // If a handler throws, the later handlers do not run; the finally blocks still
                    // dispose the enumerator and release the lock.
                    while (enumerator.MoveNext())
                    {
                        ((System.EventHandler)enumerator.Current).Invoke(source, arguments);
                    }
                }
                finally
                {
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_lock);
                }
            }
        }
    }
}

// Raw unmanaged struct definitions
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct NativeObjectArray
{
    private long @data;
}

/// <summary>
/// Size fixes the struct's total size; only the leading field is declared, so managed code never
/// reads past it.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AcDbViewport
{
    private long @ObjectGetImp__vfptr;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 24)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AcDbEntity
{
    private long @RXObjectImp__vfptr;
}

[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 56)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AsdkHlrEngine
{
    private long @Reg;
}

/// <summary>
/// sizeof returns the declared 88 bytes here, and the collector constructors allocate and free
/// exactly that much.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 88)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AsdkHlrCollector
{
    private long @Reg;
}

/// <summary>
/// Handled by pointer only, as AcMgHlrData holds it; only the leading 8-byte field is declared.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
internal struct AsdkHlrData
{
    private long @Reg;
}
