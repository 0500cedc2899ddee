/*
 * Keeps cards expanded or collapsed across runs through attached properties. When a card is given
 * a PersistKey, its IsExpanded is restored from a set of collapsed keys. Each later IsExpanded
 * change adds the key to that set or removes it, and the set is saved into the user settings.
 * Without a non-empty key, IsExpanded still works but nothing is remembered.
 */
using CyreNia.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CyreNia.Behaviour
{
    public static class CardAssist
    {
        private const char KeySeparator = ';';

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.RegisterAttached("IsExpanded",
            typeof(bool), typeof(CardAssist), new PropertyMetadata(true, OnIsExpandedChanged));

        public static readonly DependencyProperty CanCollapseProperty = DependencyProperty.RegisterAttached("CanCollapse",
            typeof(bool), typeof(CardAssist), new PropertyMetadata(true));

        public static readonly DependencyProperty PersistKeyProperty = DependencyProperty.RegisterAttached("PersistKey",
            typeof(string), typeof(CardAssist), new PropertyMetadata(null, OnPersistKeyChanged));

        public static bool GetIsExpanded(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsExpandedProperty);
        }

        public static void SetIsExpanded(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExpandedProperty, value);
        }

        public static bool GetCanCollapse(DependencyObject obj)
        {
            return (bool)obj.GetValue(CanCollapseProperty);
        }

        public static void SetCanCollapse(DependencyObject obj, bool value)
        {
            obj.SetValue(CanCollapseProperty, value);
        }

        public static string GetPersistKey(DependencyObject obj)
        {
            return (string)obj.GetValue(PersistKeyProperty);
        }

        public static void SetPersistKey(DependencyObject obj, string value)
        {
            obj.SetValue(PersistKeyProperty, value);
        }

        private static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Remember(GetPersistKey(d), (bool)e.NewValue);
        }

        private static void OnPersistKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var key = (string)e.NewValue;
            if (string.IsNullOrEmpty(key))
                return;

            // Restoring re-enters OnIsExpandedChanged only if the value actually changes, and
            // Remember then finds the set already matching, so a restore never writes the
            // settings.
            SetIsExpanded(d, !Collapsed.Contains(key));
        }

        // The collapsed card keys, restored from and written back to Settings as one delimited string.
        private static HashSet<string> collapsed;

        private static HashSet<string> Collapsed
        {
            get
            {
                // Parsed once, on first use; empty entries are dropped, so a null or empty setting
                // gives an empty set.
                return collapsed ?? (collapsed = new HashSet<string>(
                    (Settings.Default.CollapsedCards ?? string.Empty).Split(KeySeparator).Where(x => !string.IsNullOrEmpty(x))));
            }
        }

        private static void Remember(string key, bool isExpanded)
        {
            if (string.IsNullOrEmpty(key))
                return;

            // Add and Remove report whether the set changed: expanding "a" when the set holds a
            // and b removes it and saves "b", while expanding "c" changes nothing and skips the
            // save.
            var changed = isExpanded ? Collapsed.Remove(key) : Collapsed.Add(key);
            if (!changed)
                return;

            Settings.Default.CollapsedCards = string.Join(KeySeparator.ToString(), Collapsed.ToArray());
            Settings.Default.Save();
        }
    }
}
