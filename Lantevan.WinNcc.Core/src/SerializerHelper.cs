using Lantevan.WinNcc.Core.Serializers;

namespace Lantevan.WinNcc.Core
{
	/// <summary>
	/// Хелпер для рабыт с сериализацией объектов
	/// </summary>
	public static class SerializerHelper
	{
		/// <summary>
		/// One shared instance of each serializer kind is created for the whole process.
		/// </summary>
		static SerializerHelper()
		{
			XmlSerializer = new CustomXmlSerializer();
			DataContractSerializer = new CustomDataContractSerializer();
		}

		/// <summary>
		/// Сериализатор данных
		/// </summary>
		public static ICustomSerializer DataContractSerializer { get; private set; }

		/// <summary>
		/// XML - сериализатор
		/// </summary>
		public static ICustomSerializer XmlSerializer { get; private set; }
	}
}
