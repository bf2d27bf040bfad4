using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Kernel.Messages;

namespace Suite.Diagnostics
{
    public partial class DialogStyleSmokeWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The checks run in order and the first match wins, so a parameter declared as "int count
        /// = 5" gets 0, not 5. Fixed values come before HasDefaultValue, so declared defaults are
        /// used only for types that no earlier branch handles. The error text is set only when
        /// false is returned.
        /// </summary>
        private static bool TryCreateParameterValue(ParameterInfo parameter, out object value, out string error)
        {
            Type type = parameter.ParameterType;
            // Arrays are handled here because they are not generic types, so
            // TryCreateCollectionInstance would reject them. For example, string[] becomes an
            // empty string array.
            if (type.IsArray)
            {
                value = Array.CreateInstance(type.GetElementType() ?? typeof(object), 0);
                error = string.Empty;
                return true;
            }

            if (type == typeof(string))
            {
                value = "[smoke]";
                error = string.Empty;
                return true;
            }

            if (type == typeof(int))
            {
                value = 0;
                error = string.Empty;
                return true;
            }

            if (type == typeof(long))
            {
                value = 0L;
                error = string.Empty;
                return true;
            }

            if (type == typeof(double))
            {
                value = 0d;
                error = string.Empty;
                return true;
            }

            if (type == typeof(float))
            {
                value = 0f;
                error = string.Empty;
                return true;
            }

            if (type == typeof(bool))
            {
                value = false;
                error = string.Empty;
                return true;
            }

            if (type == typeof(Guid))
            {
                value = Guid.NewGuid();
                error = string.Empty;
                return true;
            }

            // Point and Size are the System.Windows structs. They get a non-zero origin and size
            // so the created window has a usable position and area.
            if (type == typeof(Point))
            {
                value = new Point(30, 30);
                error = string.Empty;
                return true;
            }

            if (type == typeof(Size))
            {
                value = new Size(360, 240);
                error = string.Empty;
                return true;
            }

            // An enum parameter gets the first value that Enum.GetValues returns.
            if (type.IsEnum)
            {
                value = Enum.GetValues(type).GetValue(0);
                error = string.Empty;
                return true;
            }

            if (parameter.HasDefaultValue)
            {
                value = parameter.DefaultValue;
                error = string.Empty;
                return true;
            }

            if (TryCreateSampleInstance(type, out value))
            {
                error = string.Empty;
                return true;
            }

            if (TryCreateCollectionInstance(type, out value))
            {
                error = string.Empty;
                return true;
            }

            // This is reached only by types that none of the earlier branches or helpers handle.
            // Such a type is built by its public parameterless constructor.
            ConstructorInfo? constructor = type.GetConstructor(Type.EmptyTypes);
            if (constructor != null)
            {
                value = constructor.Invoke(null);
                error = string.Empty;
                return true;
            }

            // A Nullable<T> parameter that reaches this point is passed as null.
            if (Nullable.GetUnderlyingType(type) != null)
            {
                value = null;
                error = string.Empty;
                return true;
            }

            // A reference type with no parameterless constructor is passed as null rather than
            // failing. The constructor being called must then cope with a null argument.
            if (!type.IsValueType)
            {
                value = null;
                error = string.Empty;
                return true;
            }

            // This point is reached only by value types. Activator creates one, and if that
            // throws, the parameter is reported as unsupported and false is returned.
            try
            {
                value = Activator.CreateInstance(type);
                error = string.Empty;
                return true;
            }
            catch
            {
                value = null;
                error = "Unsupported constructor parameter: " + type.FullName;
                return false;
            }
        }

        /// <summary>
        /// The match is on the exact full type name. Types not listed here return false, so the
        /// caller falls through to its later strategies.
        /// </summary>
        private static bool TryCreateSampleInstance(Type type, out object value)
        {
            string? fullName = type.FullName ?? string.Empty;
            switch (fullName)
            {
                case "Kernel.Messages.MessageData":
                    // The MessageData carries a real Exception instance, so a dialog that shows
                    // error details has content to render.
                    value = new MessageData("Smoke host synthetic crash", "DialogStyleSmoke", new Exception("Synthetic exception for dialog review"));
                    return true;
                case "Graphics.Resources.GBrush":
                    value = new Graphics.Resources.GBrush
                    {
                        ColorType = Graphics.Resources.ColorType.BackgroundColor,
                        GradientType = Graphics.Resources.GradientType.Linear,
                        Angle = 0D,
                        Opacity = 1D
                    };
                    return true;
                case "RuleBasedSystemEditor.Properties.Action":
                    value = new RuleBasedSystemEditor.Properties.Action();
                    return true;
                case "RuleBasedSystemEditor.Properties.Goal":
                    value = new RuleBasedSystemEditor.Properties.Goal();
                    return true;
                case "TagsGroupEditor.AlarmNotificationItem":
                    value = new TagsGroupEditor.AlarmNotificationItem();
                    return true;
                default:
                    value = null;
                    return false;
            }
        }

        /// <summary>
        /// Only a closed generic type can match. An interface argument is filled with a concrete
        /// empty collection of the same type arguments, so IEnumerable&lt;string&gt; becomes an
        /// empty List&lt;string&gt;. Any other generic type, such as HashSet&lt;T&gt;, returns
        /// false.
        /// </summary>
        private static bool TryCreateCollectionInstance(Type type, out object value)
        {
            if (!type.IsGenericType)
            {
                value = null;
                return false;
            }

            Type definition = type.GetGenericTypeDefinition();
            Type[] arguments = type.GetGenericArguments();
            if (definition == typeof(List<>) || definition == typeof(IList<>) || definition == typeof(ICollection<>) || definition == typeof(IEnumerable<>) || definition == typeof(IReadOnlyList<>))
            {
                value = Activator.CreateInstance(typeof(List<>).MakeGenericType(new[] { arguments[0] }));
                return true;
            }

            // Dictionary-shaped parameters receive an empty Dictionary with the same key and value
            // types.
            if (definition == typeof(Dictionary<,>) || definition == typeof(IDictionary<,>) || definition == typeof(IReadOnlyDictionary<,>))
            {
                value = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(new[] { arguments[0], arguments[1] }));
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Results keep the order of AssemblyNames. An assembly already loaded in the current
        /// AppDomain is reused, matched by simple name ignoring case. Otherwise it is loaded by
        /// name, and a load failure drops that name silently.
        /// </summary>
        private static IEnumerable<Assembly> GetSmokeAssemblies()
        {
            List<Assembly> assemblies = new List<Assembly>();
            var names = AssemblyNames;
            for (int i = 0; i < names.Length; i++)
            {
                string nm = names[i];
                // The loop variable is copied into a local that the FirstOrDefault lambda below
                // uses.
                string name = nm;
                Assembly? loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(candidate =>
                    string.Equals(candidate.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
                if (loaded != null)
                {
                    assemblies.Add(loaded);
                    continue;
                }

                try
                {
                    Assembly assembly = Assembly.Load(name);
                    if (assembly != null) assemblies.Add(assembly);
                }
                catch
                {
                    // Skip assemblies unavailable at runtime in this host set.
                }
            }

            return assemblies;
        }

        /// <summary>
        /// When some types fail to load, ReflectionTypeLoadException still carries the ones that
        /// loaded, with null entries for the failures. Those nulls are filtered out, so the caller
        /// still receives a partial list.
        /// </summary>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null)!;
            }
        }

        /// <summary>
        /// A type passes only if it is a concrete Window subclass other than this window, and if
        /// one of the name checks below matches. For example, "ColorPicker" passes by its suffix,
        /// while "MainWindow" in "App.Views" fails.
        /// </summary>
        private static bool IsDialogCandidate(Type type)
        {
            if (type == null)
            {
                return false;
            }

            if (type == typeof(DialogStyleSmokeWindow) || !typeof(Window).IsAssignableFrom(type))
            {
                return false;
            }

            if (type.IsAbstract)
            {
                return false;
            }

            string? name = type.Name ?? string.Empty;
            string? fullName = type.FullName ?? string.Empty;
            string? typeNamespace = type.Namespace ?? string.Empty;
            if (ExcludedTypeNames.Contains(fullName))
            {
                return true;
            }

            // The suffix checks are ordinal and case-sensitive, so a class named "SettingsDIALOG"
            // does not match.
            if (name.EndsWith("Dialog", StringComparison.Ordinal) ||
                name.EndsWith("Dlg", StringComparison.Ordinal))
            {
                return true;
            }

            if (name.EndsWith("Config", StringComparison.Ordinal) ||
                name.EndsWith("Picker", StringComparison.Ordinal))
            {
                return true;
            }

            // This is a substring test, so "App.DialogsExtra" matches as well as "App.Dialogs".
            if (typeNamespace.Contains(".Dialogs", StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }
    }
}
