/*
 * Wraps Newtonsoft.Json so callers can turn any object into a JSON string and read JSON back as a
 * typed object, a typed list or an anonymous-type shape. The typed readers run a JsonSerializer
 * over a StringReader and cast the result with "as", so a result that is not of the requested type
 * comes back as null rather than raising a cast error.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace TestConsole.TestCase
{
    public class JsonHelper
    {
        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        // JSON序列化为对象
        public static T DeserializeJsonToObject<T>(string json) where T : class
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(T));
            return o as T;
        }

        /// <summary>
        /// JSON数组字符串序列化为对象列表
        /// </summary>
        public static List<T> DeserializeJsonToList<T>(string json) where T : class 
        {
            JsonSerializer serializer = new JsonSerializer();
            StringReader sr = new StringReader(json);
            // Asking for List<T> means the JSON text must be an array; each element is mapped onto
            // T.
            object o = serializer.Deserialize(new JsonTextReader(sr), typeof(List<T>));
            return o as List<T>;
        }

        /// <summary>  
        /// 反序列化  
        /// </summary>  
        /// <typeparam name="T">匿名对象类型</typeparam>  
        /// <param name="json">反序列化对象</param>  
        /// <param name="anonymousTypeObject">匿名类型</param>  
        public static T DeserializeAnonymousType<T>(string json, T anonymousTypeObject)
        {
            // The anonymousTypeObject argument only lets the compiler infer T; its property values
            // are not read.
            return JsonConvert.DeserializeAnonymousType<T>(json, anonymousTypeObject);
        }
    }
}
