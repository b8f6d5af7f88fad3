/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, passing UTF-8 bytes
 * through a MemoryStream in both directions.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;


namespace CommonUnit.Base
{
	/// <summary>
	/// Json封装类(需引用System.Runtime.Serialization.dll程序集)
	/// </summary>
	public class JsonHelper
	{
		/// <summary>
		/// 序列化Json
		/// </summary>
		/// <typeparam name="T">类型</typeparam>
		/// <param name="t">参数实体</param>
		/// <returns>Json字符串</returns>
		public static string JsonSerializer<T>(T t)
		{
			// The serializer is built for the static type T, not for the runtime type of t.
			var ser = new DataContractJsonSerializer(typeof(T));
			MemoryStream stream = new MemoryStream();
			ser.WriteObject(stream, t);
			// The serializer writes UTF-8 by default, so decoding with UTF8 reproduces the JSON
			// text.
			string jsonString = Encoding.UTF8.GetString(stream.ToArray());
			stream.Close();
			return jsonString;
		}

		/// <summary>
		/// 反序列化Json
		/// </summary>
		/// <typeparam name="T">类型</typeparam>
		/// <param name="jsonString">Json字符串</param>
		/// <returns>参数实体</returns>
		public static T JsonDeserialize<T>(string jsonString)
		{
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(T));
			MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
			// ReadObject throws for malformed JSON, and the cast gives the result as T.
			T jsonObject = (T)ser.ReadObject(mStream);
			return jsonObject;
		}
	}
}
