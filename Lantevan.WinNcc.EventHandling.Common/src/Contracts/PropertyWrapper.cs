using System;

namespace Lantevan.WinNcc.EventHandling.Common.Contracts
{
   /// <summary>
   /// Holds a named value before and after a change; all three strings may be null.
   /// </summary>
   public class PropertyWrapper
   {
      /// <summary>
      ///   Конструктор.
      /// </summary>
      /// <param name="name"> Имя свойства. </param>
      /// <param name="currentValue"> Текущее значение. </param>
      /// <param name="previousValue"> Предыдущее значение. </param>
      public PropertyWrapper(string name, string currentValue, string previousValue)
      {
         CurrentValue = currentValue;
         PreviousValue = previousValue;
         Name = name;
      }

      /// <summary>
      ///   Текущее значение.
      /// </summary>
      public string CurrentValue { get; private set; }

      /// <summary>
      ///   Название.
      /// </summary>
      public string Name { get; private set; }

      /// <summary>
      ///   Предыдущее значение.
      /// </summary>
      public string PreviousValue { get; private set; }

      /// <summary>
      ///   Определяет, изменилось ли значение.
      /// </summary>
      /// <returns> <see langword="true" /> - если значение изменилось. </returns>
      public bool IsValueChanged()
      {
         // Ordinal comparison that treats two nulls as equal, so null to null counts as unchanged
         // while null to empty counts as changed.
         return !string.Equals(CurrentValue, PreviousValue);
      }

      /// <summary>
      ///   @copydoc <see cref="object.ToString()" />
      /// </summary>
      public override string ToString()
      {
         // For example, Name "Mtu" changing 1500 to 9000 gives "Mtu: 1500 -> 9000".
         return string.Format("{0}: {1} -> {2}", Name, PreviousValue, CurrentValue);
      }
   }
}
