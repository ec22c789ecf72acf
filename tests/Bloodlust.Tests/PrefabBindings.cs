using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Bloodlust.Tests
{
    // Lists the bindings of a prefab that name no member of the view model they bind to:
    // "@Name" attributes (properties), "Command.X" attributes (methods), and DataSource="{Name}"
    // scopes (a list's ItemTemplate binds to the list's item type).
    public static class PrefabBindings
    {
        public static List<string> Unbound(string prefabPath, Type dataSource)
        {
            var unbound = new List<string>();
            Walk(XDocument.Load(prefabPath).Root, dataSource, unbound);
            return unbound;
        }

        private static void Walk(XElement element, Type type, List<string> unbound)
        {
            string scope = element.Attribute("DataSource")?.Value;
            if (scope != null)
            {
                PropertyInfo property = type.GetProperty(scope.Trim('{', '}'));
                if (property == null)
                {
                    unbound.Add(scope);
                    return;
                }
                type = property.PropertyType;
            }
            if (element.Name.LocalName == "ItemTemplate")
            {
                type = type.GetGenericArguments().Single();
            }
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Value.StartsWith("@") && type.GetProperty(attribute.Value.Substring(1)) == null
                    || attribute.Name.LocalName.StartsWith("Command.") && type.GetMethod(attribute.Value) == null)
                {
                    unbound.Add(attribute.Value);
                }
            }
            foreach (XElement child in element.Elements())
            {
                Walk(child, type, unbound);
            }
        }
    }
}
