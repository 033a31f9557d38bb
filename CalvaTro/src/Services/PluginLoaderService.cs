/*
 * Turns a plugin DLL path into a PageControl. The assembly is loaded, its types are scanned for
 * the first public, non-abstract class marked as a page or page part, and that class is
 * instantiated. Each failure is logged and yields null rather than an exception, except errors
 * from loading the assembly or listing its types, which reach the caller.
 */
using System;
using Logger;
using System.IO;
using System.Reflection;
using CalvaTro.UI;

namespace CalvaTro.Services
{
    class PluginLoaderService
    {
        /// <summary>
        /// Loads a specific plugin.
        /// </summary>
        /// <returns>This function returns the plugin object.</returns>
        public PageControl LoadPlugin(string dllPath)
        {
            if (File.Exists(dllPath))
            {
                Assembly dll = Assembly.LoadFrom(dllPath);

                foreach (Type type in dll.GetTypes())
                {
                    // Scanning stops at the first match, so a DLL holding several marked types
                    // yields only the earliest one GetTypes returns. The false argument means
                    // attributes inherited from a base class are ignored.
                    if (type.IsPublic && !type.IsAbstract)
                    {
                        object[] attributes = type.GetCustomAttributes(typeof(PageAttribute), false);
                        if (attributes != null && attributes.Length > 0)
                        {
                            return this.CreateObject(dll.GetType(type.ToString()));
                        }
                        attributes = type.GetCustomAttributes(typeof(PagePartAttribute), false);
                        if (attributes != null && attributes.Length > 0)
                        {
                            return this.CreateObject(dll.GetType(type.ToString()));
                        }
                    }
                }

                LANDETROLog.LogError("Failed to load the plugin implementation from the module " + dllPath);
            }
            else
            {
                LANDETROLog.LogError("The plugin " + dllPath + " doesn't exist");
            }

            return null;
        }

        private PageControl CreateObject(Type type)
        {
            try
            {
                // Needs a public parameterless constructor; a missing one or a throwing
                // constructor is caught below.
                object plugin = Activator.CreateInstance(type);
                if (plugin is PageControl)
                {
                    return (PageControl)plugin;
                }
                else
                {
                    LANDETROLog.LogError("The plugin control is not a PageControl");
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                LANDETROLog.LogError("Failed to create plugin object. {0}", ex.Message);
                return null;
            }
        }
    }
}
