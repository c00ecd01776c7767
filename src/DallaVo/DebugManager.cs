using System;
using System.Collections.Generic;
using System.Reflection;

namespace DallaVo
{
    /// <summary>
    /// Holds the debug options: properties marked with [DebugManager.Option] on the managers, found when this
    /// manager initialises. An option is set by its path.
    /// </summary>
    public class DebugManager : Manager
    {
        [Flags]
        public enum OptionFlag
        {
            HideValue = 1 << 0,
            CloseWhenPressed = 1 << 1,
        }

        /// <summary>
        /// Marks a property as a debug option; the path names it ("Menu/Item").
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class OptionAttribute : Attribute
        {
            public OptionAttribute(string path, OptionFlag flags = 0)
            {
                Path = path;
            }

            public string Path { get; }
        }

        private readonly Dictionary<string, KeyValuePair<object, PropertyInfo>> options = new Dictionary<string, KeyValuePair<object, PropertyInfo>>();

        protected override void OnInitialise()
        {
            base.OnInitialise();

            foreach (var manager in Initialiser.Managers)
            {
                RegisterOptions(manager);
            }
        }

        /// <summary>
        /// Registers every option property of the target (public or not, inherited ones too).
        /// </summary>
        private void RegisterOptions(object target)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var option = property.GetCustomAttribute<OptionAttribute>();
                    if (option != null && !options.ContainsKey(option.Path))
                    {
                        options.Add(option.Path, new KeyValuePair<object, PropertyInfo>(target, property));
                    }
                }
            }
        }

        public void SetOptionValue(string path, object value)
        {
            if (!options.TryGetValue(path, out var option))
            {
                throw new ArgumentException($"No debug option '{path}'.", nameof(path));
            }

            option.Value.SetValue(option.Key, value);
        }
    }
}
