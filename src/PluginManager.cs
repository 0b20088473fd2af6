/*
 * At Start, loads a plugin from ./saves/plugin.dll if that file exists, creates the first class
 * type assignable to IPlugin in GetTypes order, and calls OnLoad and then OnEnable. Load failures,
 * and exceptions from those two calls, are written as text lines in the GUI instead of being
 * rethrown.
 */
using System;
using System.Reflection;
using Timber_and_Stone.API;
using Timber_and_Stone.API.Event;

class PluginManager : AManager<PluginManager>, IEventListener
{
    private Assembly assembly;
    private IPlugin plugin;

    private void Start()
    {
        if (!System.IO.File.Exists("./saves/plugin.dll"))
        {
            return;
        }

        // This local shadows the field; the field is set only after a non-null result.
        IPlugin plugin = this.LoadPlugin("./saves/plugin.dll");

        if (plugin == null)
        {
            return;
        }

        this.plugin = plugin;
        try
        {
            this.plugin.OnLoad();
            this.plugin.OnEnable();
        }
        catch (Exception e)
        {
            AManager<GUIManager>.getInstance().AddTextLine(e.Message);
            // Each stack trace line becomes its own text line.
            foreach (string st in e.StackTrace.Split('\n'))
                AManager<GUIManager>.getInstance().AddTextLine(st.ToString());
        }
    }


    private IPlugin LoadPlugin(string file)
    {
        if (System.IO.File.Exists(file))
        {
            try
            {
                // Any exception here, from loading, from GetTypes or from the plugin's
                // constructor, is reported and leads to null; a file with no matching class also
                // yields null.
                assembly = Assembly.Load(System.IO.File.ReadAllBytes(file));

                foreach (Type type in assembly.GetTypes())
                    if (typeof(IPlugin).IsAssignableFrom(type) && type.IsClass)
                        return (IPlugin)Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                AManager<GUIManager>.getInstance().AddTextLine("Could not load mod: '" + file + "'");
                AManager<GUIManager>.getInstance().AddTextLine("  " + e.Message);
            }
        }
        return null;
    }
}
