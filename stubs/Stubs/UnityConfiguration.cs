// Stand-in for outside code: the Unity configuration section (Microsoft.Practices.Unity.Configuration),
// which no served package holds. In its plainest form it lists registrations,
// <register type="Interface, Assembly" mapTo="Class, Assembly" />, and registers them on a container.
using System;
using System.Configuration;
using Unity;

namespace Microsoft.Practices.Unity.Configuration
{
    public class UnityConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public RegisterElementCollection Registrations
        {
            get { return (RegisterElementCollection)base[""]; }
        }
    }

    public class RegisterElementCollection : ConfigurationElementCollection
    {
        public RegisterElementCollection()
        {
            AddElementName = "register";
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new RegisterElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((RegisterElement)element).TypeName;
        }
    }

    public class RegisterElement : ConfigurationElement
    {
        [ConfigurationProperty("type", IsRequired = true)]
        public string TypeName
        {
            get { return (string)this["type"]; }
        }

        [ConfigurationProperty("mapTo", IsRequired = true)]
        public string MapToName
        {
            get { return (string)this["mapTo"]; }
        }
    }

    public static class UnityContainerConfigurationExtensions
    {
        public static IUnityContainer LoadConfiguration(this IUnityContainer container, UnityConfigurationSection section)
        {
            // Register elements sit directly under the section here, and names resolve only
            // through Type.GetType. Unity keeps them under container elements and also resolves
            // aliases and namespaces.
            foreach (RegisterElement registration in section.Registrations)
            {
                container.RegisterType(Type.GetType(registration.TypeName, true),
                    Type.GetType(registration.MapToName, true));
            }
            return container;
        }
    }
}
