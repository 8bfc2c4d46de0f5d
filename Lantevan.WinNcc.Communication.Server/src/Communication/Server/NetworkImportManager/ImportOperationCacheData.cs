using System;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
   /// <summary>
   /// Предназначен для хранения данных, полученных из содержимого операции
   /// </summary>
   public class ImportOperationCacheData
   {
      /// <summary>
      /// Инкапсулированная операция
      /// </summary>
      private readonly IOperation operation;

      /// <summary>
      /// Внутренний номер объекта
      /// </summary>
      private int innerNetworkIdentifier;

      /// <summary>
      /// Идентификатор Number+InnerNetwork (добавляется к импортируемым объектам и конфигурациям)
      /// </summary>
      private int innerNetworkIdentifierHash;

      /// <summary>
      /// Текущий код класса объекта
      /// </summary>
      private int currentCollectiveTypeIdentifier = -1;

      /// <summary>
      /// Код класса объекта
      /// </summary>
      private int newCollectiveTypeIdentifier = -1;

      /// <summary>
      /// Идентификатор Number+CollectiveTypeIdentifier (добавляется к объектам и конфигурациям)
      /// </summary>
      private int newCollectiveTypeIdentifierHash;

      /// <summary>
      /// Номер объекта в сети
      /// </summary>
      private int numberInsideNetwork;

      /// <summary>
      /// Номер объекта на координаторе
      /// </summary>
      private int numberOnCoordinator;

      /// <summary>
      /// Номер сети
      /// </summary>
      private int networkNumber;

      /// <summary>
      /// Идентификатор записи в таблице Object на ЦБД
      /// </summary>
      private int objectId;

      /// <summary>
      /// Инициализирует новый экземпляр <see cref="ImportOperationCacheData"/> 
      /// для хранения данных, полученных из содержимого операции
      /// </summary>
      /// <param name="operation">Инкапсулированная операция</param>
      public ImportOperationCacheData(IOperation operation)
      {
         if (operation == null)
         {
            throw new ArgumentNullException("operation");
         }

         this.operation = operation;
      }

      #region Properties

      /// <summary>
      /// Получает или задает внутренний номер объекта
      /// </summary>
      public int InnerNetworkIdentifier
      {
         // Only inform objects, their recreation, configurations and inform object configurations
         // expose the stored value; every other type reads 0, whatever was set.
         get
         {
            // Поддержка инф. объектов - из X в X - восстановление объектов
            if ((DomainModel.NetworkNode | DomainModel.NetworkNode).HasFlag(this.ObjectType)
                || this.ObjectType == DomainModel.User
                || this.ObjectType == DomainModel.NetworkGroup)
            {
               return this.innerNetworkIdentifier;
            }

            return 0;
         }

         set
         {
            // Traffic may carry only 0 and no type may carry a negative value; both throw before
            // the field or the hash changes.
            if ((this.ObjectType == DomainModel.Division && value > 0) || value < 0)
            {
               throw new ArgumentException("InnerNetworkIdentifier");
            }

            this.innerNetworkIdentifier = value;
            // The hash packs the network number with this value, so it is rebuilt on every set.
            this.RefreshInnerNetworkIdentifierHash();
         }
      }

      /// <summary>
      /// Получает идентификатор Number+InnerNetwork (добавляется к импортируемым объектам и конфигурациям)
      /// </summary>
      public int InnerNetworkIdentifierHash
      {
         get
         {
            return this.innerNetworkIdentifierHash;
         }
      }

      /// <summary>
      /// Получает или задает номер сети
      /// </summary>
      public int NetworkNumber
      {
         get
         {
            return this.networkNumber;
         }

         set
         {
            // Both hashes begin with the network number, so each is rebuilt here; setting the
            // network number after the identifiers keeps them in step.
            this.networkNumber = value;
            this.RefreshInnerNetworkIdentifierHash();
            this.RefreshCollectiveTypeIdentifierHash();
         }
      }

      /// <summary>
      /// Получает или задает код класса объекта
      /// </summary>
      public int NewCollectiveTypeIdentifier
      {
         get
         {
            // -1 means no new code was set, so the current code is reported instead; this also
            // makes the collective hash follow the current code until a new one arrives.
            if (this.newCollectiveTypeIdentifier == -1)
            {
               return this.currentCollectiveTypeIdentifier;
            }

            return this.newCollectiveTypeIdentifier;
         }

         set
         {
            // Only configurations and traffic carry a class code; any other type throws rather
            // than storing a value that the getter would hide.
            if (this.ObjectType != DomainModel.User && this.ObjectType != DomainModel.Division)
            {
               throw new ArgumentException("newCollectiveTypeIdentifier");
            }

            this.newCollectiveTypeIdentifier = value;
            this.RefreshCollectiveTypeIdentifierHash();
         }
      }

      /// <summary>
      /// Получает идентификатор Number+CollectiveTypeIdentifier (добавляется к объектам и конфигурациям)
      /// </summary>
      public int NewCollectiveTypeIdentifierHash
      {
         get
         {
            return this.newCollectiveTypeIdentifierHash;
         }
      }

      /// <summary>
      /// Получает или задает номер объекта в сети
      /// </summary>
      public int NumberInsideNetwork
      {
         get
         {
            // Поддержка инф. объектов - из X в X - восстановление объектов
            if ((DomainModel.NetworkNode | DomainModel.NetworkNode).HasFlag(this.ObjectType))
            {
               return this.numberInsideNetwork;
            }

            return 0;
         }

         set
         {
            // Only inform objects and their recreation may set this number, and it must not be
            // negative; other types throw.
            if (!((DomainModel.NetworkNode | DomainModel.NetworkNode).HasFlag(this.ObjectType)) || value < 0)
            {
               throw new ArgumentException("NumberInsideNetwork");
            }

            this.numberInsideNetwork = value;
            // The inner network hash is refreshed here too, but its value depends only on the
            // network number and InnerNetworkIdentifier.
            this.RefreshInnerNetworkIdentifierHash();
         }
      }

      /// <summary>
      /// Получает или задает номер объекта на координаторе
      /// </summary>
      public int NumberOnCoordinator
      {
         get
         {
            if (this.IsTypeHasNumberOnCooridnator())
            {
               return this.numberOnCoordinator;
            }

            return 0;
         }

         set
         {
            // Monitored and allocated objects need a nonzero number; other types may set 0 or more
            // but always read back 0.
            if ((this.IsTypeHasNumberOnCooridnator() && value == 0) || value < 0)
            {
               throw new ArgumentException("NumberOnCoordinator");
            }

            this.numberOnCoordinator = value;
         }
      }

      /// <summary>
      /// Получает или задает идентификатор записи в таблице Object на ЦБД
      /// </summary>
      public int ObjectId
      {
         get
         {
            // The record identifier counts only in SelectedObjects mode; in any other mode the
            // getter returns 0, though the set value is kept.
            if (this.OperationMode == OperationMode.Retrieve)
            {
               return this.objectId;
            }

            return 0;
         }

         set
         {
            this.objectId = value;
         }
      }

      /// <summary>
      /// Получает тип объекта
      /// </summary>
      public DomainModel ObjectType
      {
         get
         {
            return this.operation.ObjectType;
         }
      }

      /// <summary>
      /// Получает операцию
      /// </summary>
      public IOperation Operation
      {
         get
         {
            return this.operation;
         }
      }

      /// <summary>
      /// Получает идентификатор операции
      /// </summary>
      public Guid OperationId
      {
         get
         {
            Guid operationIdentifier = Guid.Empty;

            // The constructor rejects null, so this branch always takes the operation's Id.
            if (this.operation != null)
            {
               operationIdentifier = this.operation.Id;
            }

            return operationIdentifier;
         }
      }

      /// <summary>
      /// Получает режим операции
      /// </summary>
      public OperationMode OperationMode
      {
         get
         {
            return this.operation.OperationMode;
         }
      }

      /// <summary>
      /// Получает или задает код класса объекта
      /// </summary>
      public int СurrentCollectiveTypeIdentifier
      {
         get
         {
            if (this.ObjectType == DomainModel.User || this.ObjectType == DomainModel.Division)
            {
               return this.currentCollectiveTypeIdentifier;
            }

            return 0;
         }

         set
         {
            if (this.ObjectType != DomainModel.User && this.ObjectType != DomainModel.Division)
            {
               throw new ArgumentException("СurrentCollectiveTypeIdentifier");
            }

            this.currentCollectiveTypeIdentifier = value;
            this.RefreshCollectiveTypeIdentifierHash();
         }
      }

      #endregion

      /// <summary>
      /// Удалить все установленные свойства
      /// </summary>
      public void ResetAllProperties()
      {
         // Back to the constructor's state: both class codes return to the -1 "not set" marker,
         // the rest to 0. objectId is not reset.
         this.innerNetworkIdentifier = 0;
         this.innerNetworkIdentifierHash = 0;
         this.currentCollectiveTypeIdentifier = -1;
         this.newCollectiveTypeIdentifier = -1;
         this.newCollectiveTypeIdentifierHash = 0;
         this.numberInsideNetwork = 0;
         this.numberOnCoordinator = 0;
         this.networkNumber = 0;
      }

      /// <summary>
      /// Проверяем, что у типа объектов есть номер на координаторе
      /// </summary>
      /// <returns>Да, или нет</returns>
      private bool IsTypeHasNumberOnCooridnator()
      {
         return this.ObjectType == DomainModel.Workstation || this.ObjectType == DomainModel.Endpoint;
      }

      /// <summary>
      /// Обновляет значение хэша идентификатора новой конфигурации
      /// </summary>
      private void RefreshCollectiveTypeIdentifierHash()
      {
         // Example: network 5 and code 26 format as "0005" + "001A", parsed as hex 0x0005001A =
         // 327706. A value above 0xFFFF gives more than four digits and moves the network number
         // out of the upper half.
         if (this.NewCollectiveTypeIdentifier > 0)
         {
            string nc = string.Format("{0:X4}{1:X4}", this.NetworkNumber, this.NewCollectiveTypeIdentifier);
            this.newCollectiveTypeIdentifierHash = int.Parse(nc, System.Globalization.NumberStyles.HexNumber);
         }

         // A code of 0 clears the hash; a negative code (the -1 marker) leaves the previous hash
         // in place.
         if (this.NewCollectiveTypeIdentifier == 0)
         {
            this.newCollectiveTypeIdentifierHash = 0;
         }
      }

      /// <summary>
      /// Обновляет значение хэша внутреннего номера
      /// </summary>
      private void RefreshInnerNetworkIdentifierHash()
      {
         // Same packing as the collective hash. A value of 0 or below leaves the previous hash
         // unchanged, since the getter returns 0 for types that do not use this identifier.
         if (this.InnerNetworkIdentifier > 0)
         {
            string nc = string.Format("{0:X4}{1:X4}", this.NetworkNumber, this.InnerNetworkIdentifier);
            this.innerNetworkIdentifierHash = int.Parse(nc, System.Globalization.NumberStyles.HexNumber);
         }
      }
   }
}
