// Stand-in for the host's native hidden-line-removal engine: it computes nothing, it only keeps
// what the module's entry points (src/Module1.cs) hand it, so that a caller can look at it.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace HostStandIn
{
    public static class NativeHlrEngine
    {
        private sealed class Collector
        {
            internal readonly List<IntPtr> Entities = new List<IntPtr>();
            internal bool DeleteInDestructor;
        }

        private static readonly object s_lock = new object();
        private static readonly Dictionary<IntPtr, Collector> s_collectors = new Dictionary<IntPtr, Collector>();
        private static readonly Dictionary<IntPtr, (IntPtr Viewport, int Ctrl)> s_engines = new Dictionary<IntPtr, (IntPtr Viewport, int Ctrl)>();
        private static readonly List<(IntPtr Entity, IntPtr Viewport)> s_cacheCleans = new List<(IntPtr Entity, IntPtr Viewport)>();

        public static void ConstructCollector(IntPtr collector, IntPtr entities, bool deleteInDestructor)
        {
            // Reads the entities from the collection's pointer, as the native side reads its array.
            var collection = (DBObjectCollection)DisposableWrapper.FromUnmanagedObject(entities);
            lock (s_lock)
            {
                var native = new Collector { DeleteInDestructor = deleteInDestructor };
                foreach (Entity entity in collection.m_entities)
                {
                    native.Entities.Add(entity.UnmanagedObject);
                }
                s_collectors[collector] = native;
            }
        }

        public static void ConstructCollector(IntPtr collector)
        {
            lock (s_lock) { s_collectors[collector] = new Collector(); }
        }

        public static void DestroyCollector(IntPtr collector)
        {
            lock (s_lock) { s_collectors.Remove(collector); }
        }

        public static void CollectorAddEntity(IntPtr collector, IntPtr entity)
        {
            lock (s_lock) { s_collectors[collector].Entities.Add(entity); }
        }

        public static void CollectorRemoveEntity(IntPtr collector, IntPtr entity)
        {
            lock (s_lock) { s_collectors[collector].Entities.Remove(entity); }
        }

        public static void CollectorClear(IntPtr collector)
        {
            lock (s_lock) { s_collectors[collector].Entities.Clear(); }
        }

        public static void ConstructEngine(IntPtr engine, IntPtr viewport, int ctrl)
        {
            lock (s_lock) { s_engines[engine] = (viewport, ctrl); }
        }

        public static void DestroyEngine(IntPtr engine)
        {
            lock (s_lock) { s_engines.Remove(engine); }
        }

        /// <summary>Cleans the cache for one entity in one viewport.</summary>
        public static void CleanHlrCache(IntPtr entity, IntPtr viewport)
        {
            // Only appends the pair to a record that grows for the life of the process; no cache
            // is cleaned, whereas the host's engine clears its cache here.
            lock (s_lock) { s_cacheCleans.Add((entity, viewport)); }
        }

        /// <summary>Cleans the whole cache; recorded as a zero entity and viewport.</summary>
        public static void CleanHlrCache()
        {
            CleanHlrCache(IntPtr.Zero, IntPtr.Zero);
        }

        // Read-only look-ups, for the example and the tests.
        public static IReadOnlyList<IntPtr> CollectorEntities(IntPtr collector)
        {
            lock (s_lock) { return s_collectors[collector].Entities.ToArray(); }
        }

        public static bool CollectorDeletesInDestructor(IntPtr collector)
        {
            lock (s_lock) { return s_collectors[collector].DeleteInDestructor; }
        }

        public static IntPtr EngineViewport(IntPtr engine)
        {
            lock (s_lock) { return s_engines[engine].Viewport; }
        }

        public static int EngineCtrl(IntPtr engine)
        {
            lock (s_lock) { return s_engines[engine].Ctrl; }
        }

        public static IReadOnlyList<(IntPtr Entity, IntPtr Viewport)> CacheCleans
        {
            get { lock (s_lock) { return s_cacheCleans.ToArray(); } }
        }
    }
}
