using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.HLR;
using HostStandIn;

// Uses the library through the stand-in host of stubs/ and prints what its native engine holds.
Entity first = new Entity(), second = new Entity(), third = new Entity();
var collection = new DBObjectCollection();
collection.Add(first);
collection.Add(second);
var collector = new AcMgHlrCollector(collection, true);
// Prints 2, the collection's entities, read on the native side through the collection's handle.
Console.WriteLine($"collector from a collection: {NativeHlrEngine.CollectorEntities(collector.UnmanagedObject).Count} entities");
collector.addEntity(third);
// Now 3, since the added entity is appended after the collection's two.
Console.WriteLine($"after addEntity: {NativeHlrEngine.CollectorEntities(collector.UnmanagedObject).Count} entities");
collector.removeEntity(first);
// Back to 2, the second and third entities.
Console.WriteLine($"after removeEntity: {NativeHlrEngine.CollectorEntities(collector.UnmanagedObject).Count} entities");
collector.clear();
Console.WriteLine($"after clear: {NativeHlrEngine.CollectorEntities(collector.UnmanagedObject).Count} entities");

var viewport = new Viewport();
var engines = new[]
{
    new AcMgHlrEngine(viewport, (int)(HlrControl.Project | HlrControl.HideTangents)),
    new AcMgHlrEngine((int)HlrControl.Project),
};
Console.WriteLine($"viewport {viewport.UnmanagedObject}");
foreach (AcMgHlrEngine engine in engines)
{
    // The first engine prints the viewport's handle and the OR of both flags; the second, built
    // from ctrl alone, prints a zero viewport.
    Console.WriteLine($"engine: viewport {NativeHlrEngine.EngineViewport(engine.UnmanagedObject)}, ctrl {NativeHlrEngine.EngineCtrl(engine.UnmanagedObject)}");
}

AcMgHlrEngine.cleanHlrCache(first, viewport);
AcMgHlrEngine.cleanHlrCache();
Console.WriteLine($"entity {first.UnmanagedObject}");
foreach (var (entity, inViewport) in NativeHlrEngine.CacheCleans)
{
    // The record is shared by the whole process; here it holds two entries, and the zero entity of
    // the second marks the whole-cache clean.
    Console.WriteLine(entity == IntPtr.Zero ? "cache cleaned wholly" : $"cache cleaned for entity {entity} in viewport {inViewport}");
}

var data = new AcMgHlrData((IntPtr)0x1234);
Console.WriteLine($"data handle: 0x{data.UnmanagedObject:x}");

data.Dispose();
foreach (AcMgHlrEngine engine in engines)
{
    engine.Dispose();
}
collector.Dispose();
Console.WriteLine("disposed");
