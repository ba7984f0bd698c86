/*
 * Builds a one-line text dump of an object for logging by walking its public and non-public
 * instance properties through reflection. Nested objects and array elements are handled by
 * recursion. The output has the form "TypeName -- Prop : value | ". Any exception logs the message
 * and stack trace and turns the whole result into an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Cyleno.Backup.PublicStoragePlugin.Galvorio.Logger;
using System.Reflection;

namespace Cyleno.Backup.PublicStoragePlugin.Client.Cases.GalvorioUT.util
{
    public class ReflectUtil
    {
        /**
         * 获取一个类里的所有属性
         * */
        public static String getObjectPropertyInfo(object o)
        {
            // Null input yields an empty string. Null array elements reach this through recursion
            // and add nothing.
            if (o == null)
            {
                return "";
            }
            StringBuilder result = new StringBuilder();
            try
            {
                Type type = o.GetType();
                result.Append(type.Name);
                result.Append(" -- ");

                PropertyInfo[] propertys = type.GetProperties(BindingFlags.Instance |
                        BindingFlags.NonPublic | BindingFlags.Public);

                foreach (PropertyInfo property in propertys)
                {

                    // Indexer properties need arguments, so GetValue with null throws
                    // TargetParameterCountException here. The catch then empties the entire dump.
                    object value = property.GetValue(o, null);
                    //数组类型
                    if (value is Array)
                    {
                        result.Append(property.Name);
                        result.Append(" : ");
                        foreach (object p in (Array)value)
                        {
                            // Only string and int elements are printed directly with a " , "
                            // separator. Other elements, including other value types such as bool
                            // or long, are recursed into and print their type name and properties.
                            if (p is String || p is string)
                            {
                                result.Append(p.ToString());
                                result.Append(" , ");
                            }
                            else if (p is Int32 || p is int)
                            {
                                result.Append((p != null ? p.ToString() : null) + " , ");
                            }
                            else
                            {
                                result.Append(getObjectPropertyInfo(p));
                            }

                        }
                        result.Append(" | ");
                    }
                    //非数组
                    else
                    {
                        result.Append(property.Name);
                        result.Append(" : ");
                        // Strings and all value types use ToString. Other reference types are
                        // expanded recursively.
                        result.Append(value == null ? "" : ((value is String || value is string || value is ValueType) ? value.ToString() : getObjectPropertyInfo(value)));
                        result.Append(" | ");
                    }
                }
            }
            catch (Exception e)
            {
                HwFilePluginLogger.getInstance().Message(e.Message + " -- " + e.StackTrace);
                return "";
            }
            // Cuts the last two characters of the final " | ". For example, "Foo -- A : 1 | "
            // becomes "Foo -- A : 1 ".
            return result.ToString().Remove(result.ToString().Length - 2);
        }
    }
}
