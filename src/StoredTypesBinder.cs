using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace ProTitration
{
	/// <summary>
	/// Binder of every BinaryFormatter that reads a file: lets it make only the types the program's
	/// files hold (numbers, strings, dates, colors, fonts and the program's own enums) and refuses
	/// any other type a file names, so a file from someone else can create nothing else.
	/// </summary>
	public class StoredTypesBinder : SerializationBinder
	{
		private static readonly Type[] storedTypes = { typeof(bool), typeof(int), typeof(float), typeof(string), typeof(DateTime),
			typeof(Color), typeof(Font), typeof(FontStyle), typeof(GraphicsUnit) };

		public override Type BindToType(string assemblyName, string typeName)
		{
			foreach (Type type in storedTypes)
			{
				if (type.FullName == typeName) return type;
			}
			Type ownType = typeof(StoredTypesBinder).Assembly.GetType(typeName);
			if (ownType != null && ownType.IsEnum) return ownType;
			throw new SerializationException("載入檔案錯誤，不支援的資料型態: " + typeName);
		}
	}
}
