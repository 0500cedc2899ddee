// Stand-in for MaterialDesignThemes' Snackbar: shows the latest message of its queue as plain content.
using System;
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class Snackbar : ContentControl
    {
        public static readonly DependencyProperty MessageQueueProperty = DependencyProperty.Register(
            nameof(MessageQueue), typeof(SnackbarMessageQueue), typeof(Snackbar),
            new PropertyMetadata(null, OnMessageQueueChanged));

        public SnackbarMessageQueue MessageQueue
        {
            get => (SnackbarMessageQueue)GetValue(MessageQueueProperty);
            set => SetValue(MessageQueueProperty, value);
        }

        private static void OnMessageQueueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (Snackbar)d;
            if (e.OldValue is SnackbarMessageQueue oldQueue) oldQueue.MessageQueued -= bar.Queue_MessageQueued;
            if (e.NewValue is SnackbarMessageQueue newQueue) newQueue.MessageQueued += bar.Queue_MessageQueued;
        }

        private void Queue_MessageQueued(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
            {
                var message = MessageQueue?.Dequeue();
                if (message != null) Content = message;
            }));
        }
    }
}
