/*
 * Converts objects to and from XML strings, reusing one XmlSerializer per type from a concurrent
 * cache and writing without namespace declarations. All XML loading and saving in the other
 * classes goes through XmlSerialize and XmlDeserialize.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Text;

namespace Upgrade
{
    /// <summary>
    /// XML序列化Helper
    /// </summary>
    public static class XmlSerializerHelper
    {
        /// <summary>
        /// 缓存序列化实例
        /// </summary>
        static ConcurrentDictionary<Type, XmlSerializer> _cache;
        /// <summary>
        /// 序列化时指定空命名空间
        /// </summary>
        static XmlSerializerNamespaces _defaultNamespace;

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static XmlSerializerHelper()
        {
            _defaultNamespace = new XmlSerializerNamespaces();
            // An empty prefix mapped to an empty namespace stops the serializer adding the xsi and
            // xsd declarations to the root element.
            _defaultNamespace.Add(string.Empty, string.Empty);
            _cache = new ConcurrentDictionary<Type, XmlSerializer>();
        }

        /// <summary>
        /// 获取制定类型的序列化实例
        /// </summary>
        /// <name>GetSerializer</name>
        /// <returns>XmlSerializer</returns>
        /// <CreateTime>2015-08-11</CreateTime> 
        static XmlSerializer GetSerializer<T>()
        {
            var type = typeof(T);
            // The factory runs on a type's first request and later calls reuse the stored
            // serializer; if two threads race on a new type, each may build one, but only one is
            // kept.
            return _cache.GetOrAdd(type, t => XmlSerializer.FromTypes(new Type[] { t }).FirstOrDefault());
        }

        /// <summary>
        /// XML序列化
        /// </summary>
        /// <name>XmlSerialize</name>
        /// <returns>string</returns>
        /// <CreateTime>2015-08-11</CreateTime> 
        public static string XmlSerialize<T>(this T obj)
        {
            using (var ms = new MemoryStream())
            {
                GetSerializer<T>().Serialize(ms, obj, _defaultNamespace);
                // The serializer writes UTF-8 bytes, which are decoded back into a string here.
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        /// <summary>
        /// XML反序列化
        /// </summary>
        /// <name>XmlDeserialize</name>
        /// <returns>string</returns>
        /// <CreateTime>2015-08-11</CreateTime> 
        public static T XmlDeserialize<T>(this string xml)
        {
            // GetBytes runs outside the try, so a null string throws instead of returning default.
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                try
                {
                    var res = GetSerializer<T>().Deserialize(ms);
                    return res != null ? (T)res : default(T);
                }
                catch
                {
                    // Malformed XML returns default, which is null for the classes here, so
                    // callers test for null.
                    return default(T);
                }
            }
        }

    }
}
