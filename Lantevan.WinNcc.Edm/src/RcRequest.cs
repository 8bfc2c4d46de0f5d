using System.Collections.Generic;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляет запрос к корневому центру.
	/// </summary>
	public class RcRequest : DomainObject, INccEntity2
	{
		/// <summary>
		/// Filled by NHibernate; there is no setter, so responses are added from the RcResponse
		/// side.
		/// </summary>
		private ICollection<RcResponse> responses;

		public RcRequest() { EntityStateEntry = new Lantevan.WinNcc.Edm.EventDataManagement.EntityStateEntry(); }

		/// <summary>
		/// Получает или задает содержимое запроса.
		/// </summary>
		public virtual byte[] Content { get; set; }

		/// <summary>
		/// Получает или задает имя конверта.
		/// </summary>
		public virtual string EnvelopeName { get; set; }

		/// <summary>
		/// Получает или задает имя файла.
		/// </summary>
		public virtual string FileName { get; set; }

		/// <summary>
		/// Получает или задает связанный сетевой узел.
		/// </summary>
		/// <value>Связанный сетевой узел.</value>
		public virtual NetworkNode NetworkNode { get; set; }

		/// <summary>
		/// Получает идентификатор связанного сетевого узла.
		/// </summary>
		public virtual int NetworkNodeId { get { return this.NetworkNode == null ? default(int) : this.NetworkNode.Id; } }

		/// <summary>
		/// Получает ответы на запрос.
		/// </summary>
		public virtual IEnumerable<RcResponse> Responses { get { return responses; } }

		/// <summary>
		/// Получает состояние объекта.
		/// </summary>
        public virtual EventDataManagement.EntityStateEntry EntityStateEntry { get; protected set; }
	}
}
