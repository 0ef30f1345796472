// Stand-in for Android.Content.Res: Resources (strings from Resources/values, drawables by name) and
// AssetManager (files under Assets/), both shipped beside the app. ResourceTable maps the app's
// resource ids to names through its Resource class (found by its ResourceDesigner attribute).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal Resources() { }

        public string GetString(int id) => id == Android.Resource.String.Ok ? "OK" : ResourceTable.String(ResourceTable.Name(id));

        public Drawable GetDrawable(int id) => new Drawable(ResourceTable.Name(id));

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public class AssetManager : Java.Lang.Object
    {
        internal AssetManager() { }

        internal string PathOf(string name) => Path.Combine(AppContext.BaseDirectory, "Assets", name);
    }

    internal static class ResourceTable
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static Dictionary<string, string> strings;
        static Assembly loaded;

        /// <summary>Reads the Resource class of the app (the given assembly, else the loaded one that has
        /// an application ResourceDesigner attribute): "type/name" for every id.</summary>
        internal static void Load(Assembly app = null)
        {
            app = app ?? AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.GetCustomAttribute<ResourceDesignerAttribute>()?.IsApplication == true);
            if (app == null || app == loaded) return;
            loaded = app;
            names.Clear();
            ids.Clear();
            strings = null;
            var resource = app.GetType(app.GetCustomAttribute<ResourceDesignerAttribute>().FullName);
            foreach (var kind in resource.GetNestedTypes())
                foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    string name = kind.Name.ToLowerInvariant() + "/" + field.Name;
                    int id = (int)field.GetValue(null);
                    names[id] = name;
                    ids[name] = id;
                }
        }

        /// <summary>"layout/Login" for the id of Resource.Layout.Login.</summary>
        internal static string Name(int id)
        {
            Load();
            return names.TryGetValue(id, out var name) ? name : throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        internal static string ShortName(int id)
        {
            Load();
            return names.TryGetValue(id, out var name) ? name.Substring(name.IndexOf('/') + 1) : null;
        }

        /// <summary>The id of "@+id/x", "@id/x" or "@string/x" style references ("id", "x").</summary>
        internal static int Id(string kind, string name)
        {
            Load();
            return ids.TryGetValue(kind + "/" + name, out var id) ? id : 0;
        }

        /// <summary>A text attribute: "@string/x" gives the string resource, anything else itself.</summary>
        internal static string Text(string value) => value != null && value.StartsWith("@string/") ? String("string/" + value.Substring(8)) : value;

        internal static string String(string name)
        {
            if (strings == null)
            {
                strings = new Dictionary<string, string>();
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", "values");
                if (Directory.Exists(folder))
                    foreach (var file in Directory.GetFiles(folder, "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements("string"))
                            strings["string/" + e.Attribute("name").Value] = Unescape(e.Value);
            }
            return strings.TryGetValue(name, out var text) ? text : throw new Resources.NotFoundException("String resource " + name);
        }

        static string Unescape(string s)
        {
            s = s.Trim();
            if (s.Length > 1 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        /// <summary>The XML file of a resource, e.g. Resources/layout/login.xml for "layout/Login"
        /// (aapt's file names are lower case, the Resource class keeps the code's case).</summary>
        internal static XDocument Xml(int id)
        {
            string name = Name(id);
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", name.Substring(0, name.IndexOf('/')));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name.Substring(name.IndexOf('/') + 1), StringComparison.OrdinalIgnoreCase))
                : null;
            return file != null ? XDocument.Load(file) : throw new Resources.NotFoundException("No file for " + name + " in " + folder);
        }
    }
}
