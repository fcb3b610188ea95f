/// <summary>
/// The module's native entry layer: allocation, and the calls into the native HLR engine, which
/// get the raw pointers and construct in place, so each constructor returns the memory it got.
/// </summary>
internal static unsafe class Module1
{
    /// <summary>
    /// Handlers run last-registered first, as the unload test checks, so this clean runs after any
    /// handler added later.
    /// </summary>
    static Module1()
    {
        // The module leaves nothing in the native HLR cache when the process exits.
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(delegate (object source, System.EventArgs arguments) { HlrEngineCleanHlrCache(); });
    }
    /// <summary>
    /// NativeMemory.Alloc throws OutOfMemoryException on failure rather than returning null, and
    /// the memory is uninitialized, so a Construct method must run on it before use.
    /// </summary>
    internal static void* @new(ulong size)
    {
        return System.Runtime.InteropServices.NativeMemory.Alloc((System.UIntPtr)size);
    }
    /// <summary>
    /// The size is unused; NativeMemory.Free needs only the pointer and treats null as a no-op.
    /// </summary>
    internal static void delete(void* memory, ulong size)
    {
        System.Runtime.InteropServices.NativeMemory.Free(memory);
    }
    /// <summary>
    /// Hands the native side the memory the caller allocated; the native record is keyed by that
    /// address, so the address identifies the collector until DestroyHlrCollector.
    /// </summary>
    internal static AsdkHlrCollector* ConstructHlrCollector(AsdkHlrCollector* memory, NativeObjectArray* entities, bool deleteInDestructor)
    {
        HostStandIn.NativeHlrEngine.ConstructCollector((System.IntPtr)memory, (System.IntPtr)entities, deleteInDestructor);
        return memory;
    }
    internal static AsdkHlrCollector* ConstructHlrCollector(AsdkHlrCollector* memory)
    {
        HostStandIn.NativeHlrEngine.ConstructCollector((System.IntPtr)memory);
        return memory;
    }
    /// <summary>
    /// Native teardown runs before the memory is freed; the other order would leave the native side
    /// working on freed memory.
    /// </summary>
    internal static void DestroyHlrCollector(AsdkHlrCollector* collector)
    {
        HostStandIn.NativeHlrEngine.DestroyCollector((System.IntPtr)collector);
        delete(collector, (ulong)sizeof(AsdkHlrCollector));
    }
    internal static void HlrCollectorAddEntity(AsdkHlrCollector* collector, AcDbEntity* entity)
    {
        HostStandIn.NativeHlrEngine.CollectorAddEntity((System.IntPtr)collector, (System.IntPtr)entity);
    }
    internal static void HlrCollectorRemoveEntity(AsdkHlrCollector* collector, AcDbEntity* entity)
    {
        HostStandIn.NativeHlrEngine.CollectorRemoveEntity((System.IntPtr)collector, (System.IntPtr)entity);
    }
    internal static void HlrCollectorClear(AsdkHlrCollector* collector)
    {
        HostStandIn.NativeHlrEngine.CollectorClear((System.IntPtr)collector);
    }
    internal static AsdkHlrEngine* ConstructHlrEngine(AsdkHlrEngine* memory, AcDbViewport* viewport, int ctrl)
    {
        HostStandIn.NativeHlrEngine.ConstructEngine((System.IntPtr)memory, (System.IntPtr)viewport, ctrl);
        return memory;
    }
    internal static AsdkHlrEngine* ConstructHlrEngine(AsdkHlrEngine* memory, int ctrl)
    {
        // A null viewport reaches the native side as a zero pointer, which the test of an engine
        // made from ctrl alone reads back as IntPtr.Zero.
        return ConstructHlrEngine(memory, null, ctrl);
    }
    internal static void DestroyHlrEngine(AsdkHlrEngine* engine)
    {
        HostStandIn.NativeHlrEngine.DestroyEngine((System.IntPtr)engine);
        delete(engine, (ulong)sizeof(AsdkHlrEngine));
    }
    internal static void HlrEngineCleanHlrCache(AcDbEntity* entity, AcDbViewport* viewport)
    {
        HostStandIn.NativeHlrEngine.CleanHlrCache((System.IntPtr)entity, (System.IntPtr)viewport);
    }
    internal static void HlrEngineCleanHlrCache()
    {
        // The whole-cache form, which the unload handler registered in the static constructor also
        // calls.
        HostStandIn.NativeHlrEngine.CleanHlrCache();
    }
}
