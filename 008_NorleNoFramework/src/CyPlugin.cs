using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A loaded plug-in. Each plug-in instance is kept in the app's data repository under its
    /// type's GUID, where the plug-ins' GetAppPlugin finds it.
    /// </summary>
    public class CyPlugin
    {
        private readonly ICyPlugin m_plugin;

        private CyPlugin(ICyPlugin plugin)
        {
            m_plugin = plugin;
        }

        public CyPluginInfo PluginInfo { get { return m_plugin.PluginInfo; } }
        public ICyPlugin Plugin { get { return m_plugin; } }

        /// <summary>
        /// A Cancel from the plug-in is a veto, DialogResult.None.
        /// </summary>
        public DialogResult Closing()
        {
            return m_plugin.Closing() == CyClosingResult.Cancel ? DialogResult.None : DialogResult.OK;
        }

        public void Closed()
        {
            m_plugin.Closed();
        }

        private static ICyPlugin Create(Type type)
        {
            ICyPlugin plugin = (ICyPlugin)Activator.CreateInstance(type);
            CyApp.GetCurrentApp().DataRepository[type.GUID.ToString()] = plugin;
            return plugin;
        }

        /// <summary>
        /// Creates a plug-in outside the normal load and initialises it with the main framework.
        /// </summary>
        public static T Load<T>() where T : ICyPlugin, new()
        {
            T plugin = (T)Create(typeof(T));
            plugin.Init(NorleNoFramework.MainFramework);
            return plugin;
        }

        /// <summary>
        /// Finds the plug-ins in the framework and the assemblies of the install folder that use it,
        /// creates them (an assembly after the assemblies it uses), calls Init on each and then
        /// PostPluginsLoadedInit on each.
        /// </summary>
        public static CyPluginDirectory LoadGraphicPlugins(NorleNoFramework framework)
        {
            string frameworkName = typeof(ICyPlugin).Assembly.GetName().Name;
            Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();
            foreach (string file in Directory.GetFiles(CyApp.GetCurrentApp().InstallLocation, "*.dll"))
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    Assembly assembly = Assembly.Load(name);
                    if (name.Name == frameworkName || assembly.GetReferencedAssemblies().Any(a => a.Name == frameworkName))
                    {
                        assemblies[name.Name] = assembly;
                    }
                }
                catch (Exception)
                {
                    // Native libraries and assemblies that cannot load hold no plug-ins.
                }
            }

            CyPluginDirectory plugins = new CyPluginDirectory();
            foreach (Assembly assembly in assemblies.Values.OrderBy(a => Depth(a, assemblies)))
            {
                // The types the plug-ins save (settings, archives) are looked up by their GUIDs.
                CyTypeMapper.pvt_MapTypesFromAssembly(assembly);
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types.Where(t => typeof(ICyPlugin).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    plugins.Add(new CyPlugin(Create(type)));
                }
            }
            foreach (CyPlugin plugin in plugins)
            {
                plugin.m_plugin.Init(framework);
            }
            foreach (CyPlugin plugin in plugins)
            {
                plugin.m_plugin.PostPluginsLoadedInit();
            }
            return plugins;
        }

        private static int Depth(Assembly assembly, Dictionary<string, Assembly> assemblies)
        {
            int depth = 0;
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                Assembly used;
                if (assemblies.TryGetValue(reference.Name, out used))
                {
                    depth = Math.Max(depth, Depth(used, assemblies) + 1);
                }
            }
            return depth;
        }
    }
}
