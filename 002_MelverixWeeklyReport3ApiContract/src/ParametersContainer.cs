/*
 * A dictionary of text values whose keys match ignoring letter case and any leading '@'. Values
 * are stored as strings and parsed only when a typed getter asks for them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melverix.WeeklyReport3.ApiContract
{
    /// <summary>
    /// 查询参数容器：名称不区分大小写且忽略前导“@”，值以文本保存
    /// </summary>
    public class ParametersContainer : Dictionary<string, string>
    {
        public ParametersContainer() : base(new NameComparer())
        {
        }

        /// <summary>
        /// 添加参数，同名参数被替换
        /// </summary>
        public void Add(string name, object value)
        {
            // The indexer replaces an existing key instead of throwing as Dictionary.Add would; a
            // null value is stored as null.
            this[name] = value?.ToString();
        }

        public bool IsNullOrEmpty(string name)
        {
            // A missing name and an empty value both count as empty.
            return !TryGetValue(name, out var value) || string.IsNullOrEmpty(value);
        }

        public string GetValue(string name)
        {
            return TryGetValue(name, out var value) ? value : null;
        }

        public T GetValue<T>(string name)
        {
            var value = GetValue(name);
            // A missing name gives default(T); otherwise the text is converted with the invariant
            // culture.
            return value == null ? default : (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }

        public Guid GetGuidValue(string idName)
        {
            // A missing name passes null to Guid.Parse, which throws, so callers check
            // IsNullOrEmpty first; the int, bool and DateTime getters behave the same way.
            return Guid.Parse(GetValue(idName));
        }

        public int GetIntValue(string idName)
        {
            return int.Parse(GetValue(idName));
        }

        public bool GetBoolValue(string name)
        {
            return bool.Parse(GetValue(name));
        }

        public DateTime GetDateTimeValue(string name)
        {
            return DateTime.Parse(GetValue(name));
        }

        private class NameComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                // TrimStart removes every leading '@', so "@@Year" and "year" name the same entry.
                return StringComparer.OrdinalIgnoreCase.Equals(x?.TrimStart('@'), y?.TrimStart('@'));
            }

            public int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.TrimStart('@'));
            }
        }
    }
}
