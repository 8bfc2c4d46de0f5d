using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Представляет информацию о сетевом узле.
	/// </summary>
	public class NetworkNodeKeyInfo : DomainObject, INccEntity2
	{
		private int keysStatus;

		private int updateCADataStatus;
		private int? variant;

		protected internal NetworkNodeKeyInfo(int id)
			: this()
		{
			Id = id;
			// New records start in RequiredToGenerate, the only status this setter accepts.
			KeysStatus = KeysStatus.RequiredToGenerate;
		}

		protected NetworkNodeKeyInfo()
		{
			EntityStateEntry = new Lantevan.WinNcc.Edm.EventDataManagement.EntityStateEntry();
		}

		/// <summary>
		/// Получает или задает дату последнего учреждения КС
		/// </summary>
		public virtual DateTime? DateFormDistrib { get; set; }

		/// <summary>
		/// Получает или задает дату ключевой информации
		/// </summary>
		public virtual DateTime? DateFormKeyInfo { get; set; }

		/// <summary>
		/// Получает или задает дату последнего обновления КИ/СОС
		/// </summary>
		/// <value>Дата последнего обновления КИ/СОС</value>
		public virtual DateTime? DateFormUpdateCaInfo { get; set; }

		/// <summary>
		/// Получает состояние объекта.
		/// </summary>
		public virtual EventDataManagement.EntityStateEntry EntityStateEntry { get; set; }

		/// <summary>
		/// Получает статус набора КС
		/// </summary>
		/// <exception cref="BusinessRuleException">Ограничение на изменение статуса КС на RequiredToGenerate на уровне объекта KeySetStatus</exception>
		public virtual KeysStatus KeysStatus
		{
			get { return (KeysStatus)keysStatus; }
			protected internal set
			{
				// Any status other than RequiredToGenerate throws, so this setter can only reset
				// the key set, never advance it.
				if (value != KeysStatus.RequiredToGenerate)
					throw new BusinessRuleException(Properties.Resources.InvalidKeySetStatusTransition);
				keysStatus = (int)value;
			}
		}

		/// <summary>
		/// Статус актуальности данных о ключах УЦ доверия
		/// </summary>
		/// <value>Статус актуальности данных о ключах УЦ доверия</value>
		public virtual KeysStatus UpdateCADataStatus { get { return (KeysStatus)updateCADataStatus; } }

		/// <summary>
		/// Получает текущий вариант персонального ключа.
		/// </summary>
		public virtual int? Variant { get { return variant; } }

		/// <summary>
		/// Устанавливает вариант ключа
		/// </summary>
		/// <param name="newVariant">Новый вариант ключа для сетевого узла</param>
		/// <param name="repository">Репозиторий данных, включающий текущий сетевой узел</param>
		/// <remarks>Ограничение: метод не может быть вызван для Сетевого узла из Своей сети.</remarks>
		/// <exception cref="BusinessRuleException">InvalidOperation для Сетевого узла из Своей сети</exception>
		public virtual void SetVariant(int? newVariant, IEntityRepository repository)
		{
			// Валидации.
			var link = repository.GetById<NetworkNode>(Id);
			// Nodes of the own network are rejected before the variant changes, so a failed call
			// leaves the variant untouched.
			if (link.Network.IsOwnNetwork)
				throw new BusinessRuleException(Properties.Resources.KeyInformationCantBeSetForOwnNetworkNodes);

			variant = newVariant;

			// After the variant changes, every own-network node linked to this node is marked as
			// needing key information again.
			foreach (NetworkNode networkNode in repository.GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(this.Id, null))
			{
				networkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
			}
		}
	}
}
