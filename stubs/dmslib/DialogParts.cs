// Stand-in for dmslib (outside DMS code, not in the repo): small pieces that the dialog stand-ins share.
using System;
using System.Windows;
using System.Windows.Controls;

namespace dmslib
{
  internal static class DialogParts
  {
    public static Window NewDialog(Window dialog, string title)
    {
      dialog.Title = title;
      dialog.SizeToContent = SizeToContent.WidthAndHeight;
      dialog.ResizeMode = ResizeMode.NoResize;
      dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      return dialog;
    }

    /// <summary>Calls a public method of the owning view window by name, when it has one.</summary>
    public static void CallOwner(Window owner, string method, params object[] args)
    {
      if (owner == null) return;
      Type[] types = Array.ConvertAll(args, a => a.GetType());
      owner.GetType().GetMethod(method, types)?.Invoke(owner, args);
    }

    /// <summary>A public field of the owning view window (for instance its mainData), or null.</summary>
    public static T OwnerField<T>(Window owner, string field) where T : class
    {
      return owner?.GetType().GetField(field)?.GetValue(owner) as T;
    }

    public static StackPanel Row(string label, UIElement element)
    {
      StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
      row.Children.Add(new Label { Content = label, Width = 160 });
      row.Children.Add(element);
      return row;
    }

    /// <summary>OK runs accept and closes with DialogResult true when it returns true; Cancel closes.</summary>
    public static StackPanel OkCancel(Window dialog, Func<bool> accept)
    {
      Button ok = new Button { Content = "OK", Width = 90, Margin = new Thickness(4), IsDefault = true };
      Button cancel = new Button { Content = "Cancel", Width = 90, Margin = new Thickness(4), IsCancel = true };
      ok.Click += (s, e) => { if (accept()) dialog.DialogResult = true; };
      StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      row.Children.Add(ok);
      row.Children.Add(cancel);
      return row;
    }
  }
}
