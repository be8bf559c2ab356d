// Stand-in for SRDebugger's services and SRF.Service.SRServiceManager: no panel is drawn. The debug service,
// made on first request as the package makes it, holds the option containers and scans SROptions.Current first,
// as the package's options service does: named from inside namespace SRDebugger, that is the game's
// SRDebugger.SROptions (found here by name, the game being another assembly). The player lists and sets them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace SRDebugger.Services
{
    public interface IDebugService
    {
        void AddOptionContainer(object container);
    }

    public interface IOptionsService
    {
        ICollection<OptionDefinition> Options { get; }
    }

    public interface IConsoleService
    {
    }

    internal sealed class DebugService : IDebugService, IOptionsService, IConsoleService
    {
        private readonly List<OptionDefinition> _options = new List<OptionDefinition>();

        public DebugService()
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("SRDebugger.SROptions")).FirstOrDefault(t => t != null);
            var current = type?.GetProperty("Current", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
            if (current != null) Scan(current);
        }

        public ICollection<OptionDefinition> Options => _options;

        public void AddOptionContainer(object container) => Scan(container);

        /// <summary>Public properties and parameterless methods with a Category: categories as declared, highest Sort first in each.</summary>
        public void Scan(object obj)
        {
            var found = obj.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m is PropertyInfo || m is MethodInfo method && !method.IsSpecialName && method.GetParameters().Length == 0)
                .Where(m => m.GetCustomAttribute<CategoryAttribute>() != null)
                .OrderBy(m => ((m as PropertyInfo)?.GetMethod ?? (MethodInfo)m).MetadataToken)
                .Select(m => new OptionDefinition(obj, m)).ToList();
            var categories = found.Select(o => o.Category).Distinct().ToList();
            _options.AddRange(found.OrderBy(o => categories.IndexOf(o.Category)).ThenByDescending(o => o.SortPriority));
        }
    }
}

namespace SRDebugger
{
    /// <summary>One option of the panel: a property to read and set, or a method to call.</summary>
    public sealed class OptionDefinition
    {
        private readonly MemberInfo _member;

        internal OptionDefinition(object container, MemberInfo member)
        {
            Container = container;
            _member = member;
            Category = member.GetCustomAttribute<CategoryAttribute>().Category;
            // The package's own attributes (SROptions.DisplayNameAttribute, .SortAttribute), read by name.
            var attributes = member.GetCustomAttributes().ToList();
            object Field(string attribute, string field) =>
                attributes.Where(a => a.GetType().Name == attribute).Select(a => a.GetType().GetField(field)?.GetValue(a)).FirstOrDefault();
            Name = Field("DisplayNameAttribute", "Name") as string ?? member.Name;
            SortPriority = Field("SortAttribute", "SortPriority") as int? ?? 0;
        }

        public object Container { get; }
        public string Name { get; }
        public string Category { get; }
        public int SortPriority { get; }
        public bool IsMethod => _member is MethodInfo;
        public Type PropertyType => (_member as PropertyInfo)?.PropertyType;

        public object GetValue() => ((PropertyInfo)_member).GetValue(Container);

        /// <summary>Sets the property from text in the invariant culture, as the panel's number field does.</summary>
        public void SetValue(string text) =>
            ((PropertyInfo)_member).SetValue(Container, Convert.ChangeType(text, PropertyType, CultureInfo.InvariantCulture));

        public void Invoke() => ((MethodInfo)_member).Invoke(Container, null);
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        private static SRDebugger.Services.DebugService _service;

        public static T GetService<T>() where T : class => (_service ?? (_service = new SRDebugger.Services.DebugService())) as T;
    }
}
