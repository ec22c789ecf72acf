// Stand-in for UIExtenderEx (its Attributes and Prefabs2 namespaces): written from the mod's callers.
using System;

namespace Bannerlord.UIExtenderEx.Attributes
{
    // Marks a prefab extension: the movie it extends and the XPath of the node it changes.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class PrefabExtensionAttribute : Attribute
    {
        public PrefabExtensionAttribute(string movie, string xpath)
        {
            Movie = movie;
            XPath = xpath;
        }

        public string Movie { get; }
        public string XPath { get; }
    }

    // Marks the property of a prefab extension that names the file to insert.
    [AttributeUsage(AttributeTargets.Property)]
    public partial class PrefabExtensionFileNameAttribute : Attribute
    {
        public PrefabExtensionFileNameAttribute(bool isLongTerm = false)
        {
            IsLongTerm = isLongTerm;
        }

        public bool IsLongTerm { get; }
    }

    // Marks a view model mixin; refreshMethodName is the view model method after which OnRefresh runs.
    [AttributeUsage(AttributeTargets.Class)]
    public partial class ViewModelMixinAttribute : Attribute
    {
        public ViewModelMixinAttribute(string refreshMethodName = "RefreshValues", bool isOptional = false)
        {
            RefreshMethodName = refreshMethodName;
            IsOptional = isOptional;
        }

        public string RefreshMethodName { get; }
        // When true, a view model without the refresh method still gets the mixin (without refreshes).
        public bool IsOptional { get; }
    }
}

namespace Bannerlord.UIExtenderEx.Prefabs2
{
    public enum InsertType
    {
        // As a sibling just before the matched node.
        Prepend,
        // As a sibling just after the matched node.
        Append,
        // In place of the matched node.
        Replace,
        // Inside the matched node, as the last of its Children.
        Child
    }

    // A prefab extension that inserts the widgets of a prefab file at the matched node.
    public abstract partial class PrefabExtensionInsertPatch
    {
        public abstract InsertType Type { get; }
    }
}
