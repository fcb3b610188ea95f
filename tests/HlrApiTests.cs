using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.HLR;
using HostStandIn;
using Xunit;

// One class, so the tests that read the native cache's record run one at a time.
public class HlrApiTests
{
    [Fact]
    public void CollectorFromCollectionHoldsExactlyItsEntitiesAndTheFlag()
    {
        Entity first = new Entity(), second = new Entity();
        var collection = new DBObjectCollection();
        collection.Add(first);
        collection.Add(second);
        using var collector = new AcMgHlrCollector(collection, true);
        // The collector keeps the collection's order: first, then second.
        Assert.Equal(new[] { first.UnmanagedObject, second.UnmanagedObject }, NativeHlrEngine.CollectorEntities(collector.UnmanagedObject));
        Assert.True(NativeHlrEngine.CollectorDeletesInDestructor(collector.UnmanagedObject));
        // Taken before Dispose, since the wrapper's handle reads zero afterward.
        IntPtr native = collector.UnmanagedObject;
        collector.Dispose();
        Assert.Equal(IntPtr.Zero, collector.UnmanagedObject);
        Assert.Throws<KeyNotFoundException>(() => NativeHlrEngine.CollectorEntities(native));
    }

    [Fact]
    public void AddRemoveAndClearChangeWhatTheNativeCollectorHolds()
    {
        Entity first = new Entity(), second = new Entity();
        using var collector = new AcMgHlrCollector();
        collector.addEntity(first);
        collector.addEntity(second);
        // Removing the first of two leaves only the second in the list.
        collector.removeEntity(first);
        Assert.Equal(new[] { second.UnmanagedObject }, NativeHlrEngine.CollectorEntities(collector.UnmanagedObject));
        collector.clear();
        // Clear empties the list, but the collector stays registered, so the look-up returns an
        // empty list instead of throwing.
        Assert.Empty(NativeHlrEngine.CollectorEntities(collector.UnmanagedObject));
    }

    [Fact]
    public void EngineHoldsItsViewportAndCtrlBitsAndNoViewportWhenMadeWithCtrlAlone()
    {
        var viewport = new Viewport();
        using var forViewport = new AcMgHlrEngine(viewport, (int)(HlrControl.Project | HlrControl.HideTangents));
        using var alone = new AcMgHlrEngine((int)HlrControl.Project);
        Assert.Equal(viewport.UnmanagedObject, NativeHlrEngine.EngineViewport(forViewport.UnmanagedObject));
        // 33 is the OR of both flags, and 1 below is Project alone.
        Assert.Equal(33, NativeHlrEngine.EngineCtrl(forViewport.UnmanagedObject));
        Assert.Equal(IntPtr.Zero, NativeHlrEngine.EngineViewport(alone.UnmanagedObject));
        Assert.Equal(1, NativeHlrEngine.EngineCtrl(alone.UnmanagedObject));
        IntPtr native = alone.UnmanagedObject;
        alone.Dispose();
        Assert.Equal(IntPtr.Zero, alone.UnmanagedObject);
        Assert.Throws<KeyNotFoundException>(() => NativeHlrEngine.EngineCtrl(native));
    }

    [Fact]
    public void CleanHlrCacheReachesTheNativeCacheWithEntityAndViewportOrWholly()
    {
        Entity entity = new Entity();
        Viewport viewport = new Viewport();
        AcMgHlrEngine.cleanHlrCache(entity, viewport);
        // Index ^1 reads the newest entry, since other tests also add to the shared record.
        Assert.Equal((entity.UnmanagedObject, viewport.UnmanagedObject), NativeHlrEngine.CacheCleans[^1]);
        AcMgHlrEngine.cleanHlrCache();
        Assert.Equal((IntPtr.Zero, IntPtr.Zero), NativeHlrEngine.CacheCleans[^1]);
    }

    [Fact]
    public void NullArgumentsThrowAndANullViewportDoesNotReachTheNativeCache()
    {
        Assert.Throws<NullReferenceException>(() => new AcMgHlrCollector(null, true));
        int cleans = NativeHlrEngine.CacheCleans.Count;
        Assert.Throws<NullReferenceException>(() => AcMgHlrEngine.cleanHlrCache(new Entity(), null));
        // The unchanged count shows the null viewport was rejected before any native call was
        // made.
        Assert.Equal(cleans, NativeHlrEngine.CacheCleans.Count);
    }

    [Fact]
    public void ModuleUnloadRunsHandlersLastRegisteredFirstAndCleansTheWholeCache()
    {
        // Creating and disposing an engine goes through Module1, so its static constructor
        // registers the whole-cache clean before this test registers its own handler.
        new AcMgHlrEngine((int)HlrControl.Project).Dispose();
        Type type = typeof(AcMgHlrEngine).Assembly.GetType("CrtImplementationDetails.ModuleUninitializer");
        object uninitializer = type.GetField("_ModuleUninitializer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        int cleansWhenLastRegisteredRan = -1;
        EventHandler lastRegistered = (source, arguments) => cleansWhenLastRegisteredRan = NativeHlrEngine.CacheCleans.Count;
        type.GetMethod("AddHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uninitializer, new object[] { lastRegistered });
        int cleans = NativeHlrEngine.CacheCleans.Count;
        // Invokes the uninitializer's unload method directly, through reflection because neither
        // the type nor these members are public.
        type.GetMethod("SingletonDomainUnload", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(uninitializer, new object[] { null, EventArgs.Empty });
        // Equal counts mean the test's handler ran before the module's clean; the single extra
        // entry, a zero pair, is that clean.
        Assert.Equal(cleans, cleansWhenLastRegisteredRan);
        Assert.Equal(cleans + 1, NativeHlrEngine.CacheCleans.Count);
        Assert.Equal((IntPtr.Zero, IntPtr.Zero), NativeHlrEngine.CacheCleans[^1]);
    }
}
