using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Модель представления секции из списка сущностей с изменениями в сегменте DNS.
	/// </summary>
	public class DnsSegmentChangingItemSectionViewModel : ViewModel
	{
		#region Constructors

		/// <summary>
		/// Инициализиует новый экземпляр класса <see cref="DnsSegmentChangingItemSectionViewModel"/>.
		/// </summary>
		/// <param name="name">
		/// Имя группы.
		/// </param>
		/// <param name="items">
		/// Изменения.
		/// </param>
		public DnsSegmentChangingItemSectionViewModel(string name, IEnumerable<DnsSegmentChangingItemInListViewModel> items)
		{
			this.SectionName = name;
			// Items are copied in name order, so later changes to the source sequence do not
			// affect the section.
			this.ItemsToChange = new List<DnsSegmentChangingItemInListViewModel>(items.OrderBy(x => x.Name));
			this.IsExpanded = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Получает или задает имя группы.
		/// </summary>
		public string SectionName { get; private set; }

		/// <summary>
		/// Получает или задает изменения.
		/// </summary>
		public List<DnsSegmentChangingItemInListViewModel> ItemsToChange { get; private set; }

		#endregion
	}
}
