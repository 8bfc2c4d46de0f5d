namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляет сущность связка транспортного сообщения и сетевого узла
	/// </summary>
	public class NetworkNodeEnvelope : DomainObject<NetworkNodeEnvelope>
	{
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="NetworkNodeEnvelope" />.
		/// </summary>
		public NetworkNodeEnvelope() { }

		/// <summary>
		/// Получает или задает сетевой узел.
		/// </summary>
		public virtual NetworkNode NetworkNode { get; set; }

		/// <summary>
		/// Получает или задает транспортное сообщение.
		/// </summary>
		/// <remarks>транспортное уведомление с ключом о признанной корректности ЭП по КЗ для ЦУС типа «для всех», т.е. адресованное всем АРМ Администраторам (должно быть не более одного экземпляра)</remarks>
		public virtual Envelope Envelope { get; set; }

		/// <summary>
		/// Получает или задает имя транспортного сообщения.
		/// </summary>
		/// <remarks>для сулчаев когда несколько транспортных сообщений одного типа</remarks>
		public virtual string TransportEnvelopeName { get; set; }
	}
}
