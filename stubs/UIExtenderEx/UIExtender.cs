// Stand-in for UIExtenderEx (the extender that finds and applies a module's extensions): written from the mod's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Bannerlord.UIExtenderEx.Attributes;
using Bannerlord.UIExtenderEx.Prefabs2;
using Bannerlord.UIExtenderEx.ViewModels;
using HarmonyLib;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Library;
using TaleWorlds.ModuleManager;

namespace Bannerlord.UIExtenderEx
{
    // Register(assembly) finds the prefab extensions and view model mixins of a module; Enable() puts them to work:
    // a mixin is made for each new view model of its type, refreshed after the view model's refresh method and
    // finalized with it; the prefab extensions are inserted into each movie GauntletLayer.LoadMovie loads
// (the extended movie is kept for GetMovieDocument; ApplyPrefabExtensions does the same for any document).
    public partial class UIExtender
    {
        private static readonly List<UIExtender> _enabled = new List<UIExtender>();
        private static readonly HashSet<MethodBase> _patched = new HashSet<MethodBase>();
        private static readonly ConditionalWeakTable<ViewModel, List<MixinEntry>> _mixins = new ConditionalWeakTable<ViewModel, List<MixinEntry>>();
        private static readonly ConditionalWeakTable<GauntletMovieIdentifier, XmlDocument> _movies = new ConditionalWeakTable<GauntletMovieIdentifier, XmlDocument>();
        private static readonly object _lock = new object();
        private static Harmony _harmony;

        public UIExtender(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }

        // Where the module's GUI folder is searched for extension files.
        public string ModuleFolder { get; set; }

        public List<Type> PrefabExtensionTypes { get; } = new List<Type>();
        public List<Type> ViewModelMixinTypes { get; } = new List<Type>();
        public bool IsEnabled { get; private set; }

        // Patching problems met by Enable(), one line each.
        public List<string> Errors { get; } = new List<string>();

        public static IReadOnlyList<UIExtender> Enabled
        {
            get { lock (_lock) return _enabled.ToList(); }
        }

        private string ModuleFolderOrDefault =>
            string.IsNullOrEmpty(ModuleFolder) ? ModuleHelper.GetModuleFullPath(ModuleName) : ModuleFolder;

        public void Register(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            foreach (var type in types)
            {
                if (type.IsAbstract)
                    continue;
                if (type.GetCustomAttributes<PrefabExtensionAttribute>().Any()
                    && typeof(PrefabExtensionInsertPatch).IsAssignableFrom(type)
                    && !PrefabExtensionTypes.Contains(type))
                    PrefabExtensionTypes.Add(type);
                if (type.GetCustomAttribute<ViewModelMixinAttribute>() != null
                    && MixinTarget(type) != null
                    && !ViewModelMixinTypes.Contains(type))
                    ViewModelMixinTypes.Add(type);
            }
        }

        public void Enable()
        {
            if (IsEnabled)
                return;
            foreach (var mixinType in ViewModelMixinTypes)
                PatchMixinTarget(mixinType);
            if (PrefabExtensionTypes.Count > 0)
            {
                var loadMovie = AccessTools.DeclaredMethod(typeof(GauntletLayer), nameof(GauntletLayer.LoadMovie), new[] { typeof(string), typeof(ViewModel) });
                if (loadMovie == null)
                    Errors.Add("GauntletLayer has no LoadMovie(string, ViewModel).");
                else
                    Patch(loadMovie, nameof(LoadMoviePostfix));
            }
            lock (_lock) _enabled.Add(this);
            IsEnabled = true;
        }

        // The view model type of a BaseViewModelMixin<T>, or null.
        public static Type MixinTarget(Type mixinType)
        {
            for (var t = mixinType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(BaseViewModelMixin<>))
                    return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static MethodInfo RefreshMethod(Type mixinType)
        {
            var name = mixinType.GetCustomAttribute<ViewModelMixinAttribute>()?.RefreshMethodName;
            return string.IsNullOrEmpty(name) ? null : Declared(AccessTools.Method(MixinTarget(mixinType), name));
        }

        // The method as its declaring type has it (the form Harmony patches and reports as the original).
        private static MethodInfo Declared(MethodInfo method) =>
            method == null
                ? null
                : AccessTools.DeclaredMethod(method.DeclaringType, method.Name, method.GetParameters().Select(p => p.ParameterType).ToArray());

        private void PatchMixinTarget(Type mixinType)
        {
            var target = MixinTarget(mixinType);
            var attribute = mixinType.GetCustomAttribute<ViewModelMixinAttribute>();
            var refresh = RefreshMethod(mixinType);
            if (refresh == null && !attribute.IsOptional)
            {
                Errors.Add($"{mixinType.FullName}: {target.FullName} has no method '{attribute.RefreshMethodName}'.");
                return;
            }

            foreach (var constructor in target.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                Patch(constructor, nameof(ConstructorPostfix));
            if (refresh != null)
                Patch(refresh, nameof(RefreshPostfix));
            var finalize = Declared(AccessTools.Method(target, nameof(ViewModel.OnFinalize)));
            if (finalize != null)
                Patch(finalize, nameof(FinalizePostfix));
        }

        private void Patch(MethodBase original, string postfix)
        {
            lock (_lock)
            {
                if (_patched.Contains(original))
                    return;
                try
                {
                    _harmony = _harmony ?? new Harmony("uiextenderex.standin");
                    _harmony.Patch(original, postfix: new HarmonyMethod(typeof(UIExtender).GetMethod(postfix, BindingFlags.Static | BindingFlags.NonPublic)));
                    _patched.Add(original);
                }
                catch (Exception e)
                {
                    Errors.Add($"{original.DeclaringType?.FullName}.{original.Name}: {e.Message}");
                    Console.Error.WriteLine($"UIExtender({ModuleName}): could not patch {original.DeclaringType?.FullName}.{original.Name}: {e.Message}");
                }
            }
        }

        private static void ConstructorPostfix(object __instance, MethodBase __originalMethod)
        {
            if (__instance is ViewModel vm)
                AttachMixins(vm, __originalMethod.DeclaringType);
        }

        private static void RefreshPostfix(object __instance, MethodBase __originalMethod)
        {
            if (__instance is ViewModel vm)
            {
                // A view model whose constructor ran inlined (so unpatched) gets its mixins here.
                if (!_mixins.TryGetValue(vm, out _))
                {
                    var types = new List<Type>();
                    for (var t = vm.GetType(); t != null && t != typeof(ViewModel); t = t.BaseType)
                        types.Insert(0, t);
                    foreach (var type in types)
                        AttachMixins(vm, type);
                }
                RefreshMixins(vm, __originalMethod);
            }
        }

        /// <summary>
        /// The extended document is a fresh copy read from PrefabPath and kept only for
        /// GetMovieDocument, so in this stub the widgets the game builds for the movie never show
        /// the inserted nodes, unlike UIExtenderEx, which applies prefab extensions to the prefab
        /// the game builds its widgets from.
        /// </summary>
        private static void LoadMoviePostfix(GauntletMovieIdentifier __result)
        {
            if (__result?.PrefabPath == null)
                return;
            var extended = Enabled.Any(e => e.PrefabExtensionTypes.Any(t =>
                t.GetCustomAttributes<PrefabExtensionAttribute>().Any(a => a.Movie == __result.MovieName)));
            if (!extended)
                return;
            var document = new XmlDocument();
            document.Load(__result.PrefabPath);
            ApplyPrefabExtensions(__result.MovieName, document);
            lock (_lock)
            {
                _movies.Remove(__result);
                _movies.Add(__result, document);
            }
        }

        // The movie as loaded with the prefab extensions inserted; null when no extension targets it.
        public static XmlDocument GetMovieDocument(GauntletMovieIdentifier movie)
        {
            if (movie != null && _movies.TryGetValue(movie, out var document))
                return document;
            return null;
        }

        private static void FinalizePostfix(object __instance)
        {
            if (__instance is ViewModel vm)
                FinalizeMixins(vm);
        }

        private sealed class MixinEntry
        {
            public IViewModelMixin Mixin;
            public MethodBase RefreshMethod;
        }

        // Makes the mixins of every enabled extender that extend exactly viewModelType (the type whose
        // constructor ran) for vm. A view model gets each mixin type once.
        public static void AttachMixins(ViewModel vm, Type viewModelType)
        {
            if (vm == null || viewModelType == null)
                return;
            var mixinTypes = Enabled.SelectMany(e => e.ViewModelMixinTypes)
                .Where(t => MixinTarget(t) == viewModelType).Distinct().ToList();
            if (mixinTypes.Count == 0)
                return;
            var entries = _mixins.GetValue(vm, _ => new List<MixinEntry>());
            foreach (var mixinType in mixinTypes)
            {
                if (entries.Any(e => e.Mixin.GetType() == mixinType))
                    continue;
                var mixin = (IViewModelMixin)Activator.CreateInstance(mixinType, vm);
                entries.Add(new MixinEntry { Mixin = mixin, RefreshMethod = RefreshMethod(mixinType) });
            }
        }

        // Calls OnRefresh of vm's mixins whose refresh method is refreshMethod (any, when null).
        public static void RefreshMixins(ViewModel vm, MethodBase refreshMethod = null)
        {
            if (vm == null || !_mixins.TryGetValue(vm, out var entries))
                return;
            foreach (var entry in entries.ToList())
            {
                if (refreshMethod == null || entry.RefreshMethod == refreshMethod)
                    entry.Mixin.OnRefresh();
            }
        }

        public static void FinalizeMixins(ViewModel vm)
        {
            if (vm == null || !_mixins.TryGetValue(vm, out var entries))
                return;
            _mixins.Remove(vm);
            foreach (var entry in entries)
                entry.Mixin.OnFinalize();
        }

        public static IReadOnlyList<IViewModelMixin> GetMixins(ViewModel vm)
        {
            if (vm != null && _mixins.TryGetValue(vm, out var entries))
                return entries.Select(e => e.Mixin).ToList();
            return new List<IViewModelMixin>();
        }

        // A data source property of vm, or of one of its mixins (the properties marked [DataSourceProperty]).
        public static bool TryGetDataSourceValue(ViewModel vm, string name, out object value)
        {
            value = null;
            if (vm == null)
                return false;
            foreach (var source in new object[] { vm }.Concat(GetMixins(vm)))
            {
                var property = source.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
                if (property != null && property.GetCustomAttribute<DataSourcePropertyAttribute>() != null)
                {
                    value = property.GetValue(source);
                    return true;
                }
            }
            return false;
        }

        // Inserts the prefab extensions of every enabled extender for movieName into movie.
        // Returns how many nodes were changed. An extension whose file can't be found throws.
        public static int ApplyPrefabExtensions(string movieName, XmlDocument movie)
        {
            if (movie == null)
                return 0;
            var changed = 0;
            foreach (var extender in Enabled)
                changed += extender.ApplyOwnPrefabExtensions(movieName, movie);
            return changed;
        }

        private int ApplyOwnPrefabExtensions(string movieName, XmlDocument movie)
        {
            var changed = 0;
            foreach (var type in PrefabExtensionTypes)
            {
                foreach (var attribute in type.GetCustomAttributes<PrefabExtensionAttribute>())
                {
                    if (attribute.Movie != movieName)
                        continue;
                    var nodes = movie.SelectNodes(attribute.XPath)?.Cast<XmlNode>().ToList() ?? new List<XmlNode>();
                    if (nodes.Count == 0)
                        continue;
                    var patch = (PrefabExtensionInsertPatch)Activator.CreateInstance(type);
                    var content = LoadExtensionContent(FileNameOf(patch));
                    foreach (var node in nodes)
                    {
                        Insert(movie, node, content, patch.Type);
                        changed++;
                    }
                }
            }
            return changed;
        }

        private static string FileNameOf(PrefabExtensionInsertPatch patch)
        {
            var property = patch.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(p => p.GetCustomAttribute<PrefabExtensionFileNameAttribute>() != null);
            if (property == null)
                throw new InvalidOperationException($"{patch.GetType().FullName} has no [PrefabExtensionFileName] property.");
            return property.GetValue(patch) as string;
        }

        // The widgets of <module>/GUI/**/<fileName>.xml: the children of <Prefab><Window>, or the root element.
        private List<XmlNode> LoadExtensionContent(string fileName)
        {
            var gui = Path.Combine(ModuleFolderOrDefault, "GUI");
            var path = Directory.Exists(gui)
                ? Directory.GetFiles(gui, fileName + ".xml", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal).FirstOrDefault()
                : null;
            if (path == null)
                throw new FileNotFoundException($"Prefab extension file '{fileName}.xml' not found under {gui}.", fileName + ".xml");

            var document = new XmlDocument();
            document.Load(path);
            var root = document.DocumentElement;
            var window = root?.Name == "Prefab" ? root["Window"] : null;
            return window != null
                ? window.ChildNodes.Cast<XmlNode>().Where(n => n.NodeType == XmlNodeType.Element).ToList()
                : new List<XmlNode> { root };
        }

        private static void Insert(XmlDocument movie, XmlNode node, List<XmlNode> content, InsertType type)
        {
            var imported = content.Select(n => movie.ImportNode(n, true)).ToList();
            if (type != InsertType.Child)
            {
                var parent = node.ParentNode;
                var before = type == InsertType.Append ? node.NextSibling : node;
                foreach (var n in imported)
                    parent.InsertBefore(n, before);
                if (type == InsertType.Replace)
                    parent.RemoveChild(node);
                return;
            }

            var children = node["Children"];
            if (children == null)
            {
                children = movie.CreateElement("Children");
                node.AppendChild(children);
            }
            foreach (var n in imported)
                children.AppendChild(n);
        }
    }
}
