/*
 * Reloads extension assemblies at runtime when the L key is pressed. Each reload unloads the
 * previous AppDomain, creates a fresh one, loads every DLL under the extensions folder and its
 * subfolders into it, and logs each type name found.
 */
using System.Reflection;
using System;
using System.IO;
using UnityEngine;
using System.Security.Permissions;
using System.Security;

namespace Jalvorix.Smartsuit.Studio.Assembler
{
    public class Assembler : MonoBehaviour
    {
        /// <summary>
        /// Holds the domain from the last reload; null until the first reload.
        /// </summary>
        AppDomain domain;
        DirectoryInfo ExtensionsDirectory => new DirectoryInfo(@"C:\StudioExtensions");
        /// <summary>
        /// Evaluated on each access, so DLLs added since the last reload are picked up.
        /// </summary>
        FileInfo[] Dlls => ExtensionsDirectory.GetFiles("*.dll", SearchOption.AllDirectories);

        void Start()
        {
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                ReloadDlls();
            }
        }

        void ReloadDlls()
        {
            if (domain != null)
            {
                Debug.Log("Unloading existing domain");
                // Unloading first keeps assemblies from the previous load from lingering alongside
                // the new ones.
                AppDomain.Unload(domain);
            }

            Debug.Log("Loading domain");
            domain = AppDomain.CreateDomain("StudioExtensions");

            foreach (var dll in Dlls)
            {
                Debug.Log($"Loading dll {dll.FullName}");
                var assemblyName = new AssemblyName();
                
                Debug.Log($"Starting assembly name");
                
                // Loads by file path rather than by display name.
                assemblyName.CodeBase = dll.FullName;
                
                Debug.Log($"Setting code base");
                var assembly = domain.Load(assemblyName);
                
                Debug.Log($"Loading actual assembly");

                foreach (var assemblyType in assembly.GetTypes())
                {
                    Debug.Log($"Loaded {assemblyType.Name}"); 
                }
            }
        }
    }
}
