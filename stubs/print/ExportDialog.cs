// Stand-in for print.ExportDialog (the DMS print library, not in the repo): saves the picture of a
// view as PNG, JPEG or BMP, chosen by the file's extension.
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using dct;
using Microsoft.Win32;

namespace print
{
  public class ExportDialog : Window
  {
    private readonly BitmapSource bitmap;
    private readonly string defaultName;
    private readonly LngDictionary dictionary;

    public ExportDialog(BitmapSource bitmap, LngDictionary dictionary, string defaultName)
    {
      this.bitmap = bitmap;
      this.dictionary = dictionary;
      this.defaultName = defaultName;
      Title = dictionary.Translate("Export");
      Width = 0;
      Height = 0;
      WindowStyle = WindowStyle.None;
      ShowInTaskbar = false;
      Loaded += (s, e) => { Save(); Close(); };
    }

    private void Save()
    {
      SaveFileDialog dlg = new SaveFileDialog
      {
        FileName = defaultName,
        DefaultExt = ".png",
        Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|Bitmap (*.bmp)|*.bmp",
        Title = dictionary.Translate("Export")
      };
      if (dlg.ShowDialog(Owner) == true) ExportBitmapToFile(bitmap, dlg.FileName);
    }

    public static void ExportBitmapToFile(BitmapSource bitmap, string filepath)
    {
      BitmapEncoder encoder;
      switch (Path.GetExtension(filepath).ToLowerInvariant())
      {
        case ".jpg":
        case ".jpeg": encoder = new JpegBitmapEncoder(); break;
        case ".bmp": encoder = new BmpBitmapEncoder(); break;
        default: encoder = new PngBitmapEncoder(); break;
      }
      encoder.Frames.Add(BitmapFrame.Create(bitmap));
      using (FileStream fs = File.Create(filepath)) encoder.Save(fs);
    }
  }
}
