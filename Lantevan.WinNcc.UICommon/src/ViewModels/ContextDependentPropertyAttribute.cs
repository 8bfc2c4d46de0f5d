using System;

namespace Lantevan.WinNcc.UICommon.ViewModels {
  /// <summary>
  /// атрибут, указывающий, что свойство зависит от контекста
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public class ContextDependentPropertyAttribute : Attribute {
  }
}
