/*
 * Static helpers that turn any object into a JSON string and parse JSON back, either into a class
 * type or into an instance shaped like a sample anonymous object, all through Newtonsoft.Json with
 * its default settings.
 */
using Newtonsoft.Json;
using System.IO;

namespace Colorbobox
{
    public class JsonHelper
    {
        /// <summary>
        /// 序列化object对象成json格式的字符串
        /// </summary>
        /// <param name="o">object对象</param>
        /// <returns>json格式的字符串</returns>
        public static string SerializeObject(object o)
        {
            string json = JsonConvert.SerializeObject(o);
            return json;
        }

        /// <summary>
        /// 把JSON字符串反序列化成对象模式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json">需要解析的json字符串</param>
        /// <returns>object类型的对象</returns>
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            // The text is parsed as typeof(T); the as-cast then gives null instead of throwing
            // when the result is not a T, for example when the JSON is just null.
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            T t = o as T;
            return t;
        }

        /// <summary>
        /// 把JSON字符串反序列化成匿名对象模式
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json">需要解析的json字符串</param>
        /// <param name="anonymousTypeObject">匿名对象</param>
        /// <returns>匿名对象</returns>
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            // The sample object only tells the library which anonymous type to build; the result
            // is a new instance.
            T t = JsonConvert.DeserializeAnonymousType(json, anonymousTypeObject);
            return t;
        }

    }
}
