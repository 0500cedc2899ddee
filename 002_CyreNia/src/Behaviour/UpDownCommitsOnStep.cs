using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;

namespace CyreNia.Behaviour
{
    /// <summary>
    /// Makes the up/down steps of a numeric up/down editor commit their value to the
    /// binding source, as EnterKeyUpdatesSource does for the Enter key.
    /// 
    /// A value change caused by typing (text input, Backspace, Delete) is not committed
    /// here; it waits for Enter or for the field to lose focus. Enter commits at once.
    /// 
    /// The editor's Value property is looked up by reflection through its static
    /// ValueProperty field, so no particular editor type is referenced.
    /// </summary>
    public static class UpDownCommitsOnStep
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(UpDownCommitsOnStep));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                                                typeof(bool),
                                                typeof(UpDownCommitsOnStep),
                                                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Private per-editor flag that is true while the pending value change comes from typing
        /// rather than an arrow step.
        /// </summary>
        private static readonly DependencyProperty TypingProperty =
            DependencyProperty.RegisterAttached("Typing",
                                                typeof(bool),
                                                typeof(UpDownCommitsOnStep),
                                                new PropertyMetadata(false));

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Control numericUpDown)) return;

            // Removed first so attaching the behaviour twice to the same editor does not
            // raise every commit twice.
            numericUpDown.PreviewTextInput -= OnPreviewTextInput;
            numericUpDown.PreviewKeyDown -= OnPreviewKeyDown;
            numericUpDown.Unloaded -= OnUnloaded;
            numericUpDown.Loaded -= OnLoaded;

            // Looked up before the enabled check so that disabling also removes the value
            // listener.
            var value = ValueDescriptor(numericUpDown);

            if (value != null)
            {
                // The descriptor keeps its listeners beyond the editor, so it must be removed as
                // well as added.
                value.RemoveValueChanged(numericUpDown, OnValueChanged);
            }

            if (!(bool)e.NewValue) return;

            if (value == null)
            {
                // Warned rather than thrown, so an editor that differs won't take the view down.
                Log?.WarnFormat("UpDownCommitsOnStep: no Value property found on {0}; the arrows will not commit until focus leaves the field.", numericUpDown.GetType().FullName);
                return;
            }

            numericUpDown.PreviewTextInput += OnPreviewTextInput;
            numericUpDown.PreviewKeyDown += OnPreviewKeyDown;
            // Unloaded is hooked so the value listener is dropped when the editor leaves the tree;
            // Loaded hooks an editor that is loaded again back up.
            numericUpDown.Unloaded += OnUnloaded;
            numericUpDown.Loaded += OnLoaded;
            value.AddValueChanged(numericUpDown, OnValueChanged);
        }

        // The handlers are put back on when the editor is loaded again.
        private static void OnLoaded(object sender, RoutedEventArgs e)
        {
            var numericUpDown = (Control)sender;
            var value = ValueDescriptor(numericUpDown);

            if (value == null) return;

            // Taken off first, so that a Loaded with no Unloaded before it doesn't hook twice.
            OnUnloaded(sender, e);

            numericUpDown.PreviewTextInput += OnPreviewTextInput;
            numericUpDown.PreviewKeyDown += OnPreviewKeyDown;
            numericUpDown.Unloaded += OnUnloaded;
            value.AddValueChanged(numericUpDown, OnValueChanged);
        }

        // The handlers are taken back off when the editor leaves the tree.
        private static void OnUnloaded(object sender, RoutedEventArgs e)
        {
            var numericUpDown = (Control)sender;
            var value = ValueDescriptor(numericUpDown);

            if (value != null)
            {
                value.RemoveValueChanged(numericUpDown, OnValueChanged);
            }

            numericUpDown.PreviewTextInput -= OnPreviewTextInput;
            numericUpDown.PreviewKeyDown -= OnPreviewKeyDown;
            numericUpDown.Unloaded -= OnUnloaded;
        }

        /// <summary>
        /// Every typed character marks the next value change as typing, so it is not committed
        /// until Enter or loss of focus.
        /// </summary>
        private static void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ((DependencyObject)sender).SetValue(TypingProperty, true);
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var numericUpDown = (Control)sender;

            switch (e.Key)
            {
                case Key.Return:
                    // Enter ends any typing and commits.
                    numericUpDown.SetValue(TypingProperty, false);
                    UpdateSource(numericUpDown);
                    break;

                case Key.Back:
                case Key.Delete:
                    // Editing the text: the next change is typing.
                    numericUpDown.SetValue(TypingProperty, true);
                    break;

                case Key.Up:
                case Key.Down:
                    // An arrow step is not typing, so the change it makes is committed.
                    numericUpDown.SetValue(TypingProperty, false);
                    break;
            }
        }

        /// <summary>
        /// Called for every change of the editor's Value, whether from a step, typing or the
        /// binding itself.
        /// </summary>
        private static void OnValueChanged(object sender, EventArgs e)
        {
            if (!(sender is Control numericUpDown)) return;

            // A change caused by typing is not committed; the flag is cleared so the
            // next change (a step) is.
            if ((bool)numericUpDown.GetValue(TypingProperty))
            {
                // Only one change is skipped per typing mark; a later change with no fresh
                // keystroke is committed.
                numericUpDown.SetValue(TypingProperty, false);
                return;
            }

            UpdateSource(numericUpDown);
        }

        /// <summary>
        /// Writes the editor's value back through its bound expression.
        /// </summary>
        private static void UpdateSource(Control control)
        {
            // FlattenHierarchy lets a ValueProperty declared on a base class of the editor be
            // found.
            var property = control.GetType().GetField("ValueProperty",
                                                       BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

            var dependencyProperty = property?.GetValue(null) as DependencyProperty;

            // An editor with no public static ValueProperty field commits nothing here.
            if (dependencyProperty == null) return;

            var binding = control.GetBindingExpression(dependencyProperty);

            binding?.UpdateSource();
        }

        private static DependencyPropertyDescriptor ValueDescriptor(Control control)
        {
            var property = control.GetType().GetField("ValueProperty",
                                                       BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

            var dependencyProperty = property?.GetValue(null) as DependencyProperty;

            // Descriptor is built for the editor's runtime type, so listeners are registered
            // against that type.
            return dependencyProperty != null
                ? DependencyPropertyDescriptor.FromProperty(dependencyProperty, control.GetType())
                : null;
        }
    }
}
