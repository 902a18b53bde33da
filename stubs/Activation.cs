// Stand-in for the shell's activation library (Sage.Activation), which is not here.
using System;
using System.Reflection;
using System.Xml;

namespace Sage.Activation
{
    /// <summary>Creates the object that an XML node names.</summary>
    public static class TypeFactory
    {
        /// <summary>
        /// The node's Assembly attribute names the assembly (optional: the type's full name is then
        /// looked up in the assemblies already loaded) and its Type attribute the class, which
        /// needs a public constructor without arguments.
        /// </summary>
        public static object CreateObject(XmlNode node)
        {
            string typeName = AttributeValue(node, "Type");
            string assemblyName = AttributeValue(node, "Assembly");
            Type type = null;
            if (String.IsNullOrEmpty(assemblyName))
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = type ?? assembly.GetType(typeName ?? String.Empty);
                }
            }
            else
            {
                type = Assembly.Load(assemblyName).GetType(typeName ?? String.Empty);
            }
            if (type == null)
            {
                throw new TypeLoadException(String.Format("The type '{0}' named by the XML does not load.", typeName));
            }
            return Activator.CreateInstance(type);
        }

        private static string AttributeValue(XmlNode node, string name)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? null : attribute.Value;
        }
    }
}
