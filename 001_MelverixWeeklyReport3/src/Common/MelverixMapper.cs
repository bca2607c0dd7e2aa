/*
 * Copies property values by name from one object onto another through reflection, with a list of
 * names to leave alone and an option to skip virtual properties. ProjectManager uses it to apply
 * an incoming entity onto a tracked one.
 */
using System.Linq;
using System.Reflection;

namespace Melverix.WeeklyReport3.Common
{
    /// <summary>
    /// 以反射复制公共可写属性
    /// </summary>
    public static class MelverixMapper
    {
        /// <summary>
        /// 复制属性值，跳过虚属性（导航属性）
        /// </summary>
        public static void SetValuesSkipVirtual(object source, object target)
        {
            SetValuesWithoutProperties(source, target, new string[0], true);
        }

        /// <summary>
        /// 复制属性值，跳过指定名称的属性，skipVirtual 为 true 时也跳过虚属性
        /// </summary>
        public static void SetValuesWithoutProperties(object source, object target, string[] propertyNames, bool skipVirtual)
        {
            foreach (var property in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var getter = property.GetGetMethod();
                // A getter that is virtual but not final marks an overridable property and is
                // skipped; non-virtual getters, and sealed or interface implementations (which are
                // final), count as plain values and are copied.
                if (!property.CanWrite || getter == null || propertyNames.Contains(property.Name)
                    || (skipVirtual && getter.IsVirtual && !getter.IsFinal))
                {
                    continue;
                }
                var sourceProperty = source.GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                if (sourceProperty != null && sourceProperty.CanRead)
                {
                    property.SetValue(target, sourceProperty.GetValue(source));
                }
            }
        }
    }
}
