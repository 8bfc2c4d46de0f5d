using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Виды событий в доменной модели.
	[DataContract(Namespace = "http://eventhandling.lantevan.ru")]
	public enum DomainEventType : int
	{	
		/// Удалено
		[EnumMember]
		Deleted = 1,
		/// Добавлено
		[EnumMember]
		Added = 2,
		/// Изменено
		[EnumMember]
		Modified = 3,
		/// Связь изменена.
		[EnumMember]
		AssociationChanged=4,
		/// Ничего не произошло. Добавлен для решения особой ошибки у подписчиков события типа DomainEventManager: в случае:
		///	связанные объекты заполнены из базы данных моделью EF  (в ней нет атомарных транзакций),
		///	пользователь на одном из объектов выполняет операцию,
		///	источник оповещения об этом событии отменяет все изменения в себе,
		///	пользователь нажимает на кнопку обновления.
		///	Старые объекты пропадают и будет загружено подмножество объектов базы данных, сейичас находящейся в прошлом.
		///	Если модель переделать, то тип не потребуется.
		///	некоторые подписчики не обрабатывают это событие.
		[EnumMember]
		None=5,
		/// <summary>
		/// Связь удалена.
		/// </summary>
		[EnumMember]
		AssociationDeleted = 6
	}
}
