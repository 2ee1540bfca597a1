/*
 * Builds exporter instances for a requested ExporterType. On the first lookup it scans every
 * loaded assembly for concrete IExporter implementations and caches each type together with its
 * Target. The humanoid path casts the new instance to IHumanoidExporter and initializes it with
 * the skeleton rig, while the general path casts to IObjectExporter and initializes it with a
 * transform and depth. Either path throws a UnityException when no exporter has that Target or the
 * match lacks the needed interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class ExporterFactory
    {
        /// <summary>
        /// Creates an exporter for a humanoid file
        /// </summary>
        public static IExporter CreateHumanoidExporter(ExporterType type, SkeletonRig skeletonRig, bool useRoot, float fps, CSVOptions csvOptions)
        {
            IHumanoidExporter exporter = CreateExporterInternal(type) as IHumanoidExporter;
            if (exporter == null)
            {
                throw new UnityException("Exporter wasn't found, the combination of exporter type and humanoid might not match");
            }

            // CSV exporters receive csvOptions in place of fps, and the early return means Init is
            // not also called on them.
            if (exporter is IHumanoidCSVExporter csvExporter)
            {
                csvExporter.InitCSV(skeletonRig, useRoot, csvOptions);
                return csvExporter;
            }

            exporter.Init(skeletonRig, useRoot, fps);
            return exporter;
        }

        /// <summary>
        /// Creates an exporter for a non humanoid file
        /// </summary>
        public static IExporter CreateGeneralExporter(ExporterType type, Transform transform, int depth, float fps)
        {
            IObjectExporter exporter = CreateExporterInternal(type) as IObjectExporter;
            if (exporter == null)
            {
                throw new UnityException($"Exporter wasn't found, the combination of exporter type {type} and humanoid might not match");
            }

            exporter.Init(transform, depth, fps);
            return exporter;
        }

        /// <summary>
        /// Static cache shared by all calls and filled lazily on the first lookup, so types from
        /// assemblies loaded after that scan are not seen.
        /// </summary>
        private static readonly List<ExporterInfo> allExporters = new List<ExporterInfo>();

        private class ExporterInfo
        {
            public Type ExporterType { get; set; }
            public ExporterType Target { get; set; }
        }

        private static IExporter CreateExporterInternal(ExporterType type)
        {
            // An empty cache triggers a scan, so if a scan finds nothing, every later call scans
            // all assemblies again.
            if (allExporters.Count == 0)
            {
                FindExporters();
            }

            // When several exporters share a Target, the first one found in assembly order wins,
            // and each call returns a fresh instance rather than the one built during the scan.
            ExporterInfo info = allExporters.FirstOrDefault(e => e.Target == type);
            if (info == null)
            {
                return null;
            }

            return Activator.CreateInstance(info.ExporterType) as IExporter;
        }


        private static void FindExporters()
        {
            allExporters.Clear();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var objType in assembly.GetTypes())
                {
                    if (objType.IsInterface || objType.IsAbstract)
                    {
                        continue;
                    }

                    // GetInterfaces also lists interfaces inherited through derived interfaces, so
                    // types that implement IExporter indirectly are matched too.
                    if (objType.GetInterfaces().Contains(typeof(IExporter)))
                    {
                        // Each candidate is instantiated once only to read its Target, so every
                        // exporter needs a public parameterless constructor; otherwise Activator
                        // throws and the whole scan stops.
                        if (Activator.CreateInstance(objType) is IExporter instance)
                        {
                            allExporters.Add(new ExporterInfo
                            {
                                ExporterType = objType,
                                Target = instance.Target
                            });
                        }
                    }
                }
            }
        }
    }
}
