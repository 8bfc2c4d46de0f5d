using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляем ответ на запрос к корневому центру.
	/// </summary>
	public class RcResponse : DomainObject, INccEntity2
	{
		/// <summary>
		/// Each response gets its own state entry at construction, so EntityStateEntry is never
		/// null.
		/// </summary>
		public RcResponse() { EntityStateEntry = new Lantevan.WinNcc.Edm.EventDataManagement.EntityStateEntry(); }

		/// <summary>
		/// Получает или задает содержимое ответа.
		/// </summary>
		public virtual byte[] Content { get; set; }

		/// <summary>
		/// Получает или задает запрос.
		/// </summary>
		public virtual RcRequest Request { get; set; }

		/// <summary>
		/// Получает состояние объекта.
		/// </summary>
        public virtual EventDataManagement.EntityStateEntry EntityStateEntry { get; protected set; }
	}
}
