// Stand-in for the game host's API (TaleWorlds.InputSystem, TaleWorlds.ScreenSystem, TaleWorlds.Engine*, TaleWorlds.GauntletUI*, TaleWorlds.TwoDimension, TaleWorlds.LinQuick): written from the mod's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.GauntletUI;
using TaleWorlds.GauntletUI.BaseTypes;
using TaleWorlds.GauntletUI.PrefabSystem;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.ScreenSystem;

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        Invalid = -1,
        Escape = 1,
        A = 30,
        B = 48,
        C = 46,
        D = 32,
        E = 18,
        F = 33,
        G = 34,
        H = 35,
        I = 23,
        J = 36,
        K = 37,
        L = 38,
        M = 50,
        N = 49,
        O = 24,
        P = 25,
        Q = 16,
        R = 19,
        S = 31,
        T = 20,
        U = 22,
        V = 47,
        W = 17,
        X = 45,
        Y = 21,
        Z = 44,
        LeftControl = 29,
        RightControl = 157
    }

    [Flags]
    public enum InputUsageMask
    {
        Invalid = 0,
        Mouse = 1,
        Keyboard = 2,
        All = Mouse | Keyboard
    }

    // The keyboard: what is held, and what went down or up this frame.
    public static partial class Input
    {
        private static readonly HashSet<InputKey> _held = new HashSet<InputKey>();
        private static readonly HashSet<InputKey> _pressed = new HashSet<InputKey>();
        private static readonly HashSet<InputKey> _released = new HashSet<InputKey>();

        public static bool IsKeyDown(InputKey key) => _held.Contains(key);

        public static bool IsKeyPressed(InputKey key) => _pressed.Contains(key);

        public static bool IsKeyReleased(InputKey key) => _released.Contains(key);

        // Stand-in only: a test or a launcher holds a key down (it counts as pressed this frame) or lets it go
        // (it counts as released this frame).
        public static void SetKeyDown(InputKey key, bool down)
        {
            if (down && _held.Add(key))
            {
                _pressed.Add(key);
            }
            else if (!down && _held.Remove(key))
            {
                _released.Add(key);
            }
        }

        // Stand-in only: the frame is over, so nothing was pressed or released in the new one yet.
        public static void EndFrame()
        {
            _pressed.Clear();
            _released.Clear();
        }
    }

    // A named key the game reacts to ("Exit", "Confirm", ...).
    public partial class HotKey
    {
        public HotKey(string id, InputKey key)
        {
            Id = id;
            Key = key;
        }

        public string Id { get; }
        public InputKey Key { get; }

        public override string ToString() => Id;
    }

    // A group of hot keys that a screen layer can listen to.
    public partial class GameKeyContext
    {
        public List<HotKey> RegisteredHotKeys { get; } = new List<HotKey>();

        public HotKey GetHotKey(string hotKeyId) => RegisteredHotKeys.FirstOrDefault(h => h.Id == hotKeyId);
    }

    public static partial class HotKeyManager
    {
        // The host's own categories, registered at its start: Exit on Escape is a generic panel
        // key; the campaign panels category holds none of the keys the mod asks for.
        private static readonly Dictionary<string, GameKeyContext> _categories = new Dictionary<string, GameKeyContext>
        {
            ["GenericPanelGameKeyCategory"] = new GameKeyContext { RegisteredHotKeys = { new HotKey("Exit", InputKey.Escape) } },
            ["GenericCampaignPanelsGameKeyCategory"] = new GameKeyContext()
        };

        public static GameKeyContext GetCategory(string categoryId) =>
            categoryId != null && _categories.TryGetValue(categoryId, out var category) ? category : null;
    }

    // The input of one screen layer: its hot key categories, answered from the keyboard.
    public partial class InputContext
    {
        private readonly List<GameKeyContext> _categories = new List<GameKeyContext>();

        public void RegisterHotKeyCategory(GameKeyContext category)
        {
            if (category != null && !_categories.Contains(category))
            {
                _categories.Add(category);
            }
        }

        public HotKey GetHotKey(string hotKeyId) => _categories.Select(c => c.GetHotKey(hotKeyId)).FirstOrDefault(h => h != null);

        public bool IsHotKeyReleased(string hotKeyId)
        {
            HotKey hotKey = GetHotKey(hotKeyId);
            return hotKey != null && Input.IsKeyReleased(hotKey.Key);
        }
    }
}

namespace TaleWorlds.ScreenSystem
{
    // What input a layer takes from the layers beneath it: the stand-in takes every input, so
    // nothing is kept.
    public partial class InputRestrictions
    {
        public void SetInputRestrictions(bool isMouseVisible = true, InputUsageMask mask = InputUsageMask.All)
        {
        }

        public void ResetInputRestrictions()
        {
        }
    }

    // One drawn and input-taking layer of a screen.
    public partial class ScreenLayer
    {
        public ScreenLayer(int localOrder = 0, string categoryId = "ScreenLayer")
        {
            LocalOrder = localOrder;
            Name = categoryId;
        }

        public string Name { get; set; }

        public int LocalOrder { get; set; }

        public InputContext Input { get; } = new InputContext();

        public InputRestrictions InputRestrictions { get; } = new InputRestrictions();

        public bool IsFocusLayer { get; set; }

        // True while the layer is on a screen.
        public bool IsActive { get; internal set; }

        public ScreenBase Screen { get; internal set; }

        public override string ToString() => Name;
    }

    public partial class ScreenBase
    {
        private readonly List<ScreenLayer> _layers = new List<ScreenLayer>();

        public IReadOnlyList<ScreenLayer> Layers => _layers;

        public void AddLayer(ScreenLayer layer)
        {
            if (layer == null || _layers.Contains(layer))
            {
                return;
            }

            _layers.Add(layer);
            layer.Screen = this;
            layer.IsActive = true;
        }

        public void RemoveLayer(ScreenLayer layer)
        {
            if (layer == null || !_layers.Remove(layer))
            {
                return;
            }

            layer.Screen = null;
            layer.IsActive = false;
            if (ScreenManager.FocusedLayer == layer)
            {
                ScreenManager.FocusedLayer = null;
            }
        }
    }

    // The stack of screens; the top one is shown and takes input.
    public static partial class ScreenManager
    {
        private static readonly List<ScreenBase> _screens = new List<ScreenBase>();

        public static ScreenBase TopScreen => _screens.Count > 0 ? _screens[_screens.Count - 1] : null;

        public static ScreenLayer FocusedLayer { get; internal set; }

        // The top screen's layers, lowest order first.
        public static List<ScreenLayer> SortedLayers =>
            TopScreen?.Layers.OrderBy(l => l.LocalOrder).ToList() ?? new List<ScreenLayer>();

        public static void PushScreen(ScreenBase screen)
        {
            if (screen != null)
            {
                _screens.Add(screen);
            }
        }

        public static void PopScreen()
        {
            if (_screens.Count == 0)
            {
                return;
            }

            ScreenBase top = _screens[_screens.Count - 1];
            _screens.RemoveAt(_screens.Count - 1);
            if (FocusedLayer != null && FocusedLayer.Screen == top)
            {
                FocusedLayer = null;
            }
        }

        public static void TrySetFocus(ScreenLayer layer)
        {
            if (layer != null && layer.IsFocusLayer && layer.IsActive)
            {
                FocusedLayer = layer;
            }
        }
    }
}

namespace TaleWorlds.Engine
{
    // A thing in the scene; the stand-in keeps the particle systems put on it.
    public partial class GameEntity
    {
        public List<string> ParticleSystems { get; } = new List<string>();

        public void AddParticleSystemComponent(string particleid)
        {
            ParticleSystems.Add(particleid);
        }
    }
}

namespace TaleWorlds.Engine.Screens
{
    // The engine's screen namespace: nothing of it is used by name.
    internal static class ScreensNamespace
    {
    }
}

namespace TaleWorlds.LinQuick
{
    // The quick-LINQ namespace: nothing of it is used by name.
    internal static class LinQuickNamespace
    {
    }
}

namespace TaleWorlds.TwoDimension
{
    public static partial class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);

        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);

        public static int Clamp(int value, int min, int max) => Math.Min(Math.Max(value, min), max);
    }
}

namespace TaleWorlds.GauntletUI
{
    // What a widget tree is drawn and run in.
    public partial class UIContext
    {
    }

    // What the interface knows of each widget type.
    public partial class WidgetInfo
    {
        private static Dictionary<Type, WidgetInfo> _widgetInfos = new Dictionary<Type, WidgetInfo>();

        // Throws KeyNotFoundException for a type that was not known at the last refresh.
        public static WidgetInfo GetWidgetInfo(Type type) => _widgetInfos[type];

        // Learns every widget type of the loaded assemblies.
        public static void Refresh()
        {
            var infos = new Dictionary<Type, WidgetInfo>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (Type type in types)
                {
                    if (typeof(Widget).IsAssignableFrom(type))
                    {
                        infos[type] = new WidgetInfo();
                    }
                }
            }
            _widgetInfos = infos;
        }
    }
}

namespace TaleWorlds.GauntletUI.BaseTypes
{
    // A piece of the drawn interface.
    public partial class Widget
    {
        public Widget(UIContext context)
        {
            Context = context;
        }

        public UIContext Context { get; }
    }
}

namespace TaleWorlds.GauntletUI.PrefabSystem
{
    // Makes widgets by type name for the movies.
    public partial class WidgetFactory
    {
        private readonly Dictionary<string, Type> _builtinTypes = new Dictionary<string, Type>();

        public WidgetFactory()
        {
            _builtinTypes[nameof(Widget)] = typeof(Widget);
        }

        public bool IsBuiltinType(string name) => name != null && _builtinTypes.ContainsKey(name);

        public Type GetBuiltinType(string name) => name != null && _builtinTypes.TryGetValue(name, out var type) ? type : null;
    }
}

namespace TaleWorlds.Engine.GauntletUI
{
    public static partial class UIResourceManager
    {
        public static WidgetFactory WidgetFactory { get; set; } = new WidgetFactory();
    }

    // A loaded movie: a prefab file shown with a view model as its data.
    public partial class GauntletMovieIdentifier
    {
        public GauntletMovieIdentifier(string movieName, ViewModel dataSource, string prefabPath)
        {
            MovieName = movieName;
            DataSource = dataSource;
            PrefabPath = prefabPath;
        }

        public string MovieName { get; }
        public ViewModel DataSource { get; }
        public string PrefabPath { get; }

        // Stand-in only: what the movie's widgets do with the data source through the bindings its
        // prefab declares: a click runs the command a Command.Click names on the data source in force
        // at that widget (each DataSource="{Name}" from the root down to it, and in a list's
        // ItemTemplate the row that items names, outermost list first), a bound widget shows and
        // writes back the property an "@Name" names.
        public void Click(string command, params int[] items)
        {
            RequireBinding("Command.Click", command);
            XElement widget = XDocument.Load(PrefabPath).Descendants()
                .First(e => (string)e.Attribute("Command.Click") == command);
            object source = DataSource;
            int item = 0;
            foreach (XElement scope in widget.AncestorsAndSelf().Reverse())
            {
                string name = (string)scope.Attribute("DataSource");
                if (name != null)
                {
                    source = source.GetType().GetProperty(name.Trim('{', '}'), BindingFlags.Instance | BindingFlags.Public).GetValue(source);
                }
                if (scope.Name.LocalName == "ItemTemplate")
                {
                    source = ((IList)source)[items[item++]];
                }
            }
            source.GetType().GetMethod(command, BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null)
                .Invoke(source, null);
        }

        public object GetValue(string property)
        {
            RequireBinding(null, "@" + property);
            return DataSource.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public).GetValue(DataSource);
        }

        public void SetValue(string property, object value)
        {
            RequireBinding(null, "@" + property);
            DataSource.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public).SetValue(DataSource, value);
        }

        private void RequireBinding(string attribute, string value)
        {
            if (!System.Xml.Linq.XDocument.Load(PrefabPath).Descendants().SelectMany(e => e.Attributes())
                    .Any(a => a.Value == value && (attribute == null || a.Name.LocalName == attribute)))
            {
                throw new InvalidOperationException("The movie " + MovieName + " binds no " + value + ".");
            }
        }
    }

    // A screen layer that shows movies.
    public partial class GauntletLayer : ScreenLayer
    {
        private readonly List<GauntletMovieIdentifier> _movies = new List<GauntletMovieIdentifier>();

        public GauntletLayer(string name, int localOrder, bool shouldClear = false) : base(localOrder, name)
        {
        }

        public IReadOnlyList<GauntletMovieIdentifier> Movies => _movies;

        // Finds <module>/GUI/Prefabs/**/<movieName>.xml in the modules beside the host and shows it.
        public GauntletMovieIdentifier LoadMovie(string movieName, ViewModel dataSource)
        {
            string modulesPath = Path.Combine(AppContext.BaseDirectory, "Modules");
            string prefabPath = null;
            if (Directory.Exists(modulesPath))
            {
                foreach (string moduleDirectory in Directory.GetDirectories(modulesPath))
                {
                    string prefabsDirectory = Path.Combine(moduleDirectory, "GUI", "Prefabs");
                    if (!Directory.Exists(prefabsDirectory))
                    {
                        continue;
                    }

                    prefabPath = Directory.EnumerateFiles(prefabsDirectory, "*.xml", SearchOption.AllDirectories)
                        .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), movieName, StringComparison.Ordinal));
                    if (prefabPath != null)
                    {
                        break;
                    }
                }
            }

            if (prefabPath == null)
            {
                throw new FileNotFoundException("Movie " + movieName + " was not found under " + modulesPath + "/*/GUI/Prefabs.", movieName + ".xml");
            }

            var movie = new GauntletMovieIdentifier(movieName, dataSource, prefabPath);
            _movies.Add(movie);
            return movie;
        }

        public void ReleaseMovie(GauntletMovieIdentifier movie)
        {
            _movies.Remove(movie);
        }
    }
}
