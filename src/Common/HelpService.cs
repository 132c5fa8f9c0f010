/*
 * Routes help and focus reports from marked WPF elements to a shared help service. Setting or
 * clearing the HelpService attached property hooks or unhooks an element's click-preview and
 * focus-within events. Each handler reads the element's HelpScope again and finds a
 * ServiceAggregator in the application resources. It then passes the feature, the control id and
 * the element's window to SetFocusedControl. In help mode a click is reported and swallowed;
 * outside help mode, focus changes are reported instead.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace TouchBasedUI.Common
{
    /// <summary>
    /// Markup extension whose value is the extension object itself, so markup that sets the
    /// attached property stores an instance carrying Feature and ControlId.
    /// </summary>
    public class HelpScope : MarkupExtension
    {
        public FeatureOptionType Feature { get; set; }

        public string ControlId { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public static class HelpService
    {
        /// <summary>
        /// The default is null, and any change runs PropertyChangedCallback, which is what wires or
        /// unwires the element's event handlers.
        /// </summary>
        public static readonly DependencyProperty HelpScopeProperty =
            DependencyProperty.RegisterAttached("HelpScope", typeof(HelpScope), typeof(HelpService), 
                                                new PropertyMetadata(null, PropertyChangedCallback));

        public static HelpScope GetHelpScope(DependencyObject obj)
        {
            return (HelpScope)obj.GetValue(HelpScopeProperty);
        }

        public static void SetHelpScope(DependencyObject obj, HelpScope value)
        {
            obj.SetValue(HelpScopeProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            if (element != null)
            {
                var scope = e.NewValue as HelpScope;
                if (scope != null)
                {
                    // A non-null scope subscribes both handlers; they read the current scope from
                    // the element each time an event fires.
                    element.PreviewMouseLeftButtonDown += uiElement_PreviewMouseLeftButtonDown;
                    element.IsKeyboardFocusWithinChanged += uiElement_IsKeyboardFocusWithinChanged;
                }
                else
                {
                    // A cleared (null) scope removes both handlers, so the element stops reporting
                    // help and focus.
                    element.PreviewMouseLeftButtonDown -= uiElement_PreviewMouseLeftButtonDown;
                    element.IsKeyboardFocusWithinChanged -= uiElement_IsKeyboardFocusWithinChanged;
                }
            }
        }

        private static void uiElement_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null)
            {
                HelpScope scope = GetHelpScope(element);
                if (scope != null)
                {
                    var sa = Application.Current.Resources["ServiceAggregator"] as ServiceAggregator;
                    // Clicks are intercepted only while the service is in help mode; otherwise the
                    // click proceeds normally.
                    if ((sa != null) && sa.Service.IsInHelpMode)
                    {
                        sa.Service.SetFocusedControl(scope.Feature, scope.ControlId, Window.GetWindow(element));
                        // Marking the preview event handled stops the click from reaching the
                        // control, so in help mode it selects the help target instead of acting.
                        e.Handled = true;
                    }
                }
            }
        }

        private static void uiElement_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null)
            {
                HelpScope scope = GetHelpScope(element);
                if (scope != null)
                {
                    var sa = Application.Current.Resources["ServiceAggregator"] as ServiceAggregator;
                    if (sa != null)
                    {
                        if (element.IsKeyboardFocusWithin)
                        {
                            // Gaining focus reports the control only outside help mode, where
                            // clicks already do the reporting.
                            if (!sa.Service.IsInHelpMode)
                            {
                                sa.Service.SetFocusedControl(scope.Feature, scope.ControlId, Window.GetWindow(element));
                            }
                        }
                        else
                        {
                            // Losing focus resets the report to Unknown with an empty id, whether
                            // or not help mode is on.
                            sa.Service.SetFocusedControl(FeatureOptionType.Unknown, String.Empty, Window.GetWindow(element));
                        }
                    }
                }
            }
        }
    }
}
