/*
 * Writes each public instance field, then each non-indexed public instance property, as an
 * indented name=value line; a string or primitive is written as one indented value. Format shows
 * null as "null" and a collection as type name and count, e.g. a List<int> with three items as
 * "List`1[3]".
 */
using System.Collections;
using System.IO;
using System.Reflection;

namespace seltaRen
{
    /// <summary>
    /// Writes an object's public fields and properties to the log, one per line.
    /// </summary>
    public static class ObjectDumper
    {
        public static void Dump(TextWriter writer, object data)
        {
            if (data is string || data.GetType().IsPrimitive)
            {
                writer.WriteLine("  " + data);
                return;
            }
            foreach (FieldInfo fi in data.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                writer.WriteLine("  " + fi.Name + "=" + Format(fi.GetValue(data)));
            }
            foreach (PropertyInfo pi in data.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because GetValue without index arguments cannot read them.
                if (pi.GetIndexParameters().Length > 0)
                    continue;
                object value;
                // A getter that throws is skipped, so one failing property does not stop the dump.
                try { value = pi.GetValue(data, null); }
                catch { continue; }
                writer.WriteLine("  " + pi.Name + "=" + Format(value));
            }
        }

        private static string Format(object value)
        {
            if (value == null)
                return "null";
            if (value is ICollection && !(value is string))
                return value.GetType().Name + "[" + ((ICollection)value).Count + "]";
            return value.ToString();
        }
    }
}
