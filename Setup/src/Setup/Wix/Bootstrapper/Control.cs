/*
 * Defines an attached bool IsVisible that defaults to true and sets a UIElement's Visibility to
 * Visible or Collapsed when it changes.
 */
using System.Windows;

namespace Setup.Wix.Bootstrapper
{
    public class Control : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(Control), new PropertyMetadata(true, IsVisibleCallback));

        /// <summary>
        /// Runs only on a change and ignores objects that are not UIElements. False collapses
        /// rather than hides, so the element gives up its layout space.
        /// </summary>
        private static void IsVisibleCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                element.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public static bool GetIsVisible(UIElement element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(UIElement element, bool value)
        {
            element.SetValue(IsVisibleProperty, value);
        }
    }
}
