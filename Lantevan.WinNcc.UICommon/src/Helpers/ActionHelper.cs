namespace Lantevan.WinNcc.UICommon.Helpers
{
    using System.Windows;
    using Lantevan.WinNcc.UICommon.Actions;
    using System.Windows.Input;
    using Lantevan.WinNcc.UICommon.Extensions;

    /// <summary>
    /// Хелпер для предоставления возможности работы <see cref="ActionManager"/> свойством из <see cref="Style"/>.
    /// </summary>
    public static class ActionHelper
    {
        public static readonly DependencyProperty InputBindingsProperty =
            DependencyProperty.RegisterAttached("InputBindings", typeof(InputBindingCollection), typeof(ActionHelper),
                new FrameworkPropertyMetadata(new InputBindingCollection(), (sender, e) =>
                {
                    var element = sender as UIElement;
                    if (element == null) return;

                    // Any bindings already on the element, whether from XAML or code, are replaced
                    // by the attached collection.
                    element.InputBindings.Clear();
                    var bindings = new InputBindingCollection();
                    foreach (InputBinding source in (InputBindingCollection)e.NewValue)
                    {
                        bindings.Add((InputBinding)source.Clone());
                    }
                    element.InputBindings.AddRange(bindings);

                    //Элемент передается параметром привязкам, у которых параметр команды не задан
                    foreach (InputBinding inputBinding in bindings)
                    {
                        // Each element gets its own copies of the bindings, so a collection shared
                        // through a style keeps every element as its own parameter.
                        if (inputBinding.CommandParameter == null)
                        {
                            inputBinding.CommandParameter = element;
                        }
                    }
                }));

        public static InputBindingCollection GetInputBindings(UIElement element)
        {
            return (InputBindingCollection)element.GetValue(InputBindingsProperty);
        }

        public static void SetInputBindings(UIElement element, InputBindingCollection inputBindings)
        {
            element.SetValue(InputBindingsProperty, inputBindings);
        }
    }
}
