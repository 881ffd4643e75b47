using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace MidaDor
{
    /// <summary>
    /// CopyToDataTable for sequences of any type, not only of DataRow: each public property or
    /// field of the element type becomes a column of that type (a nullable type gives its
    /// underlying type, with null as DBNull), and each element a row.
    /// </summary>
    public static class CustomLINQtoDataSetMethods
    {
        public static DataTable CopyToDataTable<T>(IEnumerable<T> source)
        {
            if (typeof(DataRow).IsAssignableFrom(typeof(T)))
            {
                return source.Cast<DataRow>().CopyToDataTable();
            }

            DataTable table = new DataTable(typeof(T).Name);
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
                members.Add(property);
            }
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                table.Columns.Add(field.Name, Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType);
                members.Add(field);
            }

            table.BeginLoadData();
            foreach (T item in source)
            {
                object[] values = members.Select(m => (m is PropertyInfo ? ((PropertyInfo)m).GetValue(item, null) : ((FieldInfo)m).GetValue(item)) ?? DBNull.Value).ToArray();
                table.LoadDataRow(values, true);
            }
            table.EndLoadData();
            return table;
        }
    }
}
