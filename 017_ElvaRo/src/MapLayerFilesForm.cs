/*
 * A Windows Forms dialog where the user builds a list of map layer files, gives each a layer name
 * and a layer type, flags at most one of them, names the map and may choose an output path. Each
 * layer is one row spread across four parallel list boxes (files, names, types, flags) and the
 * layerFlags list. Every handler that adds, removes or moves a row makes the same change at the
 * same index in all five, so the rows stay aligned. After the dialog returns OK, the caller reads
 * the result through the Get methods and outputFilePath.
 */
using ElvaRo.WPF.ChartingMVVM.Maps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal class MapLayerFilesForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Backing values shown in flagsListBox, one per row; FlagsListBox_MouseClick keeps at most one
    /// entry true.
    /// </summary>
    internal List<bool> layerFlags;

    /// <summary>
    /// Assigned only by OkButton_Click when the save box is checked; otherwise it keeps its prior
    /// value, null for a new form.
    /// </summary>
    internal string outputFilePath;

    /// <summary>
    /// Row whose type is being edited, recorded when the type list is clicked and read when the
    /// combo box choice arrives, because the combo box does not know which row it covers.
    /// </summary>
    private int editedTypeIndex;

    private IContainer components;

    private OpenFileDialog openFileDialog;

    private Label filesLabel;

    private ListBox filesListBox;

    private Button addButton;

    private Button removeButton;

    private Button okButton;

    private Label nameLabel;

    private TextBox nameTextBox;

    private VScrollBar moveScrollBar;

    private ListBox layerNamesListBox;

    private Label layerNamesLabel;

    private Button renameButton;

    private ListBox layerTypesListBox;

    private Label layerTypesLabel;

    private ComboBox layerTypeComboBox;

    private ListBox flagsListBox;

    private Label flagsLabel;

    private CheckBox saveCheckBox;

    private TextBox savePathTextBox;

    private Label savePathLabel;

    private Button browseSaveButton;

    private ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] layerTypes = new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[]
    {

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.City,

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake,

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land,

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River,

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road,

        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other
    };

    /// <summary>
    /// Strings offered in the type combo box and stored in layerTypesListBox rows; GetLayerTypes
    /// parses them back with Enum.Parse, so each must be a LayerType member name.
    /// </summary>
    private string[] layerTypeNames = new string[]
    {
        jjkxj.mudtt(65595),
        jjkxj.mudtt(65538),
        jjkxj.mudtt(65543),
        jjkxj.mudtt(65564),
        jjkxj.mudtt(65554),
        jjkxj.mudtt(65559)
    };

    /// <summary>
    /// Multi-file mode: starts with no rows and loads the type names into the hidden type combo
    /// box.
    /// </summary>
    public MapLayerFilesForm()
    {
        InitializeComponent();
        this.layerTypeComboBox.Items.AddRange(this.layerTypeNames);
        this.layerFlags = new List<bool>();
    }

    /// <summary>
    /// Single-file mode: add and remove are hidden and disabled, rename moves up into the add
    /// button's slot, and one row is created for fileName with a fixed layer name, the first type
    /// and a cleared flag.
    /// </summary>
    public MapLayerFilesForm(string fileName)
    {
        this.layerTypes = new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[]
        {
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.City,
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake,
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land,
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River,
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road,
            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other
        };
        this.layerTypeNames = new string[]
        {
            jjkxj.mudtt(65650),
            jjkxj.mudtt(65600),
            jjkxj.mudtt(65605),
            jjkxj.mudtt(65706),
            jjkxj.mudtt(65714),
            jjkxj.mudtt(65719)
        };
        InitializeComponent();
        this.layerTypeComboBox.Items.AddRange(this.layerTypeNames);
        this.addButton.Enabled = false;
        this.addButton.Visible = false;
        this.removeButton.Enabled = false;
        this.removeButton.Visible = false;
        this.renameButton.Top = this.addButton.Top;
        this.layerFlags = new List<bool>();
        this.filesListBox.Items.Add(fileName);
        this.layerNamesListBox.Items.Add(jjkxj.mudtt(65677));
        this.layerTypesListBox.Items.Add(this.layerTypeNames[0]);
        this.layerFlags.Add(false);
        this.flagsListBox.Items.Add(false);
    }

    public string[] GetFileNames()
    {
        // Copies the file column in its current on-screen order, which the move scroll bar may
        // have changed since the files were added.
        string[] array = new string[this.filesListBox.Items.Count];
        for (int i = 0; i < this.filesListBox.Items.Count; i++)
        {
            array[i] = this.filesListBox.Items[i].ToString();
        }
        return array;
    }

    public string[] GetLayerNames()
    {
        string[] array = new string[this.layerNamesListBox.Items.Count];
        for (int i = 0; i < this.layerNamesListBox.Items.Count; i++)
        {
            array[i] = this.layerNamesListBox.Items[i].ToString();
        }
        return array;
    }

    internal ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] GetLayerTypes()
    {
        // Each row's display string is parsed back to the enum; Enum.Parse throws
        // ArgumentException for a string that is not a LayerType member name.
        ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[] result = new ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType[this.layerTypesListBox.Items.Count];
        for (int i = 0; i < this.layerTypesListBox.Items.Count; i++)
        {
            result[i] = (ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType)Enum.Parse(typeof(ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType), this.layerTypesListBox.Items[i].ToString());
        }
        return result;
    }

    public string GetMapName()
    {
        return this.nameTextBox.Text;
    }

    /// <summary>
    /// Returns the first row whose flag is set, or -1 when none is; clicking a flag clears all
    /// others, so at most one row can match.
    /// </summary>
    public int GetFlaggedIndex()
    {
        for (int i = 0; i < this.layerFlags.Count; i++)
        {
            if (this.layerFlags[i])
            {
                return i;
            }
        }
        return -1;
    }

    private void AddButton_Click(object sender, EventArgs e)
    {
        if (this.openFileDialog.ShowDialog() == DialogResult.OK)
        {
            this.filesListBox.Items.Add(this.openFileDialog.FileName);
            // The suffix is the row count after the file was added, so the third row gets 3.
            this.layerNamesListBox.Items.Add(jjkxj.mudtt(65669) + this.filesListBox.Items.Count.ToString());
            this.layerTypesListBox.Items.Add(this.layerTypeNames[0]);
            this.layerFlags.Add(false);
            this.flagsListBox.Items.Add(false);
        }
    }

    /// <summary>
    /// Removes the selected row at the same index from all five lists, then selects the row above
    /// it, or the new first row when the top row went; e.g. removing row 2 of 4 selects row 1.
    /// </summary>
    private void RemoveButton_Click(object sender, EventArgs e)
    {
        int selectedIndex = this.filesListBox.SelectedIndex;
        if (0 <= selectedIndex)
        {
            this.filesListBox.Items.RemoveAt(selectedIndex);
            this.layerNamesListBox.Items.RemoveAt(selectedIndex);
            this.layerTypesListBox.Items.RemoveAt(selectedIndex);
            this.flagsListBox.Items.RemoveAt(selectedIndex);
            this.layerFlags.RemoveAt(selectedIndex);
            if (0 < selectedIndex)
            {
                selectedIndex--;
            }
            if (0 < this.filesListBox.Items.Count)
            {
                this.filesListBox.SelectedIndex = selectedIndex;
                this.layerNamesListBox.SelectedIndex = selectedIndex;
                this.layerTypesListBox.SelectedIndex = selectedIndex;
                this.flagsListBox.SelectedIndex = selectedIndex;
            }
        }
    }

    /// <summary>
    /// The scroll bar arrows act as move-up and move-down buttons: a negative value means up, a
    /// positive one down. The value goes back to 0 at the end so the next click changes it again;
    /// that reset re-raises this event, which the zero check returns from.
    /// </summary>
    private void MoveScrollBar_ValueChanged(object sender, EventArgs e)
    {
        if (this.moveScrollBar.Value == 0)
        {
            return;
        }
        if (this.filesListBox.SelectedItem != null)
        {
            if (this.moveScrollBar.Value < 0)
            {
                int num = this.filesListBox.SelectedIndex;
                // The first row cannot move up and the last cannot move down; such clicks only
                // reset the scroll bar.
                if (0 < num)
                {
                    // Inserts a copy one slot higher, then removes the original, now shifted to
                    // num + 1; e.g. [A, B, C] with C selected becomes [A, C, B, C], then [A, C,
                    // B].
                    this.filesListBox.Items.Insert(num - 1, this.filesListBox.Items[num]);
                    this.filesListBox.Items.RemoveAt(num + 1);
                    this.layerNamesListBox.Items.Insert(num - 1, this.layerNamesListBox.Items[num]);
                    this.layerNamesListBox.Items.RemoveAt(num + 1);
                    this.layerTypesListBox.Items.Insert(num - 1, this.layerTypesListBox.Items[num]);
                    this.layerTypesListBox.Items.RemoveAt(num + 1);
                    this.flagsListBox.Items.Insert(num - 1, this.flagsListBox.Items[num]);
                    this.flagsListBox.Items.RemoveAt(num + 1);
                    this.layerFlags.Insert(num - 1, this.layerFlags[num]);
                    this.layerFlags.RemoveAt(num + 1);
                    // layerTypesListBox is not set directly; setting filesListBox.SelectedIndex
                    // raises FilesListBox_SelectedIndexChanged, which selects the same row there.
                    this.filesListBox.SelectedIndex = num - 1;
                    this.layerNamesListBox.SelectedIndex = num - 1;
                    this.flagsListBox.SelectedIndex = num - 1;
                }
            }
            else if (0 < this.moveScrollBar.Value)
            {
                int num2 = this.filesListBox.SelectedIndex;
                if (num2 < this.filesListBox.Items.Count - 1)
                {
                    // Inserts a copy two slots ahead, past the next item, then removes the
                    // original; e.g. [A, B, C] with A selected becomes [A, B, A, C], then [B, A,
                    // C].
                    this.filesListBox.Items.Insert(num2 + 2, this.filesListBox.Items[num2]);
                    this.filesListBox.Items.RemoveAt(num2);
                    this.layerNamesListBox.Items.Insert(num2 + 2, this.layerNamesListBox.Items[num2]);
                    this.layerNamesListBox.Items.RemoveAt(num2);
                    this.layerTypesListBox.Items.Insert(num2 + 2, this.layerTypesListBox.Items[num2]);
                    this.layerTypesListBox.Items.RemoveAt(num2);
                    this.flagsListBox.Items.Insert(num2 + 2, this.flagsListBox.Items[num2]);
                    this.flagsListBox.Items.RemoveAt(num2);
                    this.layerFlags.Insert(num2 + 2, this.layerFlags[num2]);
                    this.layerFlags.RemoveAt(num2);
                    this.filesListBox.SelectedIndex = num2 + 1;
                    this.layerNamesListBox.SelectedIndex = num2 + 1;
                    this.flagsListBox.SelectedIndex = num2 + 1;
                }
            }
        }
        else if (0 < this.filesListBox.Items.Count)
        {
            // With nothing selected, an up click selects the last row and a down click selects the
            // first.
            if (this.moveScrollBar.Value < 0)
            {
                int num3 = this.filesListBox.Items.Count - 1;
                this.filesListBox.SelectedIndex = num3;
                this.layerNamesListBox.SelectedIndex = num3;
                this.layerTypesListBox.SelectedIndex = num3;
                this.flagsListBox.SelectedIndex = num3;
            }
            else
            {
                this.filesListBox.SelectedIndex = 0;
                this.layerNamesListBox.SelectedIndex = 0;
                this.layerTypesListBox.SelectedIndex = 0;
                this.flagsListBox.SelectedIndex = 0;
            }
        }
        this.moveScrollBar.Value = 0;
    }

    private void RenameButton_Click(object sender, EventArgs e)
    {
        // With no selection the last row is chosen; on an empty list SelectedItem stays null and
        // the method returns without opening the dialog.
        if (this.layerNamesListBox.SelectedIndex < 0)
        {
            this.layerNamesListBox.SelectedIndex = this.layerNamesListBox.Items.Count - 1;
        }
        if (this.layerNamesListBox.SelectedItem == null)
        {
            return;
        }
        // The dialog starts from the current name; on OK its mubkj() result replaces the name at
        // the same index, so the row keeps its place.
        jjkws dialog = new jjkws(this.layerNamesListBox.SelectedItem.ToString());
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            this.layerNamesListBox.Items[this.layerNamesListBox.SelectedIndex] = dialog.mubkj();
        }
    }

    /// <summary>
    /// Selecting a file row selects the same row in the other three lists; the guard skips the sync
    /// when the selection is cleared.
    /// </summary>
    private void FilesListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        int selectedIndex = this.filesListBox.SelectedIndex;
        if (selectedIndex < 0)
        {
            return;
        }
        this.layerNamesListBox.SelectedIndex = selectedIndex;
        this.layerTypesListBox.SelectedIndex = selectedIndex;
        this.flagsListBox.SelectedIndex = selectedIndex;
    }

    private void LayerNamesListBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        int selectedIndex = this.layerNamesListBox.SelectedIndex;
        if (selectedIndex < 0)
        {
            return;
        }
        this.filesListBox.SelectedIndex = selectedIndex;
        this.layerTypesListBox.SelectedIndex = selectedIndex;
        this.flagsListBox.SelectedIndex = selectedIndex;
    }

    /// <summary>
    /// Shows an in-place editor over the clicked row. GetItemRectangle is relative to the list box,
    /// so it is offset by the list box location to get form coordinates, where the combo box sits.
    /// </summary>
    private void LayerTypesListBox_MouseClick(object sender, MouseEventArgs e)
    {
        this.editedTypeIndex = this.layerTypesListBox.SelectedIndex;
        if (this.editedTypeIndex < 0)
        {
            return;
        }
        Rectangle itemRectangle = this.layerTypesListBox.GetItemRectangle(this.editedTypeIndex);
        itemRectangle.Offset(this.layerTypesListBox.Location);
        this.layerTypeComboBox.Location = itemRectangle.Location;
        this.layerTypeComboBox.Size = itemRectangle.Size;
        // Clearing the selection makes any pick, even the type chosen last time, raise
        // SelectedIndexChanged.
        this.layerTypeComboBox.SelectedIndex = -1;
        this.layerTypeComboBox.Show();
    }

    private void LayerTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Ignores the -1 produced when the click handler clears the selection.
        if (this.layerTypeComboBox.SelectedIndex < 0)
        {
            return;
        }
        // Writes the chosen display string into the row recorded by the last click, then hides the
        // editor.
        this.layerTypesListBox.Items[this.editedTypeIndex] = this.layerTypeComboBox.SelectedItem.ToString();
        this.layerTypeComboBox.Hide();
    }

    /// <summary>
    /// Toggles the clicked flag and clears all others, so the flags work like radio buttons that
    /// can all be off; e.g. [false, true, false] clicked at row 0 gives [true, false, false], and
    /// clicked at row 1 gives all false. Every item is rewritten so the list shows the layerFlags
    /// values.
    /// </summary>
    private void FlagsListBox_MouseClick(object sender, MouseEventArgs e)
    {
        int selectedIndex = this.flagsListBox.SelectedIndex;
        if (selectedIndex < 0 || this.layerFlags.Count <= selectedIndex)
        {
            return;
        }
        this.layerFlags[selectedIndex] = !this.layerFlags[selectedIndex];
        for (int i = 0; i < this.layerFlags.Count; i++)
        {
            if (i != selectedIndex)
            {
                this.layerFlags[i] = false;
            }
            this.flagsListBox.Items[i] = this.layerFlags[i];
        }
    }

    private void BrowseSaveButton_Click(object sender, EventArgs e)
    {
        // CheckFileExists is false so a file that does not yet exist can be chosen, while
        // CheckPathExists still requires its folder to exist; a pick also ticks the save box.
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Filter = jjkxj.mudtt(66361);
        openFileDialog.Title = jjkxj.mudtt(66334);
        openFileDialog.CheckFileExists = false;
        openFileDialog.CheckPathExists = true;
        openFileDialog.FileName = jjkxj.mudtt(66417);
        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            this.savePathTextBox.Text = openFileDialog.FileName;
            this.saveCheckBox.Checked = true;
        }
    }

    private void OkButton_Click(object sender, EventArgs e)
    {
        // With saving on, an empty path shows a message, focuses the path box and returns with
        // DialogResult unset, which keeps the form open; setting DialogResult to OK closes the
        // modal form.
        if (this.saveCheckBox.Checked)
        {
            if (this.savePathTextBox.Text.Length < 1)
            {
                MessageBox.Show(jjkxj.mudtt(66384), jjkxj.mudtt(66484));
                this.savePathTextBox.Focus();
                return;
            }
            this.outputFilePath = this.savePathTextBox.Text;
        }
        base.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Disposes the components container when disposing managed resources, then lets the base Form
    /// release the rest.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates, places and wires every control with layout suspended, so layout runs once at
    /// ResumeLayout and PerformLayout. The move scroll bar spans -10 to 10 and rests at 0, the
    /// value its handler resets to. The type combo box starts hidden until a type row is clicked.
    /// </summary>
    private void InitializeComponent()
    {
        this.openFileDialog = new OpenFileDialog();
        this.filesLabel = new Label();
        this.filesListBox = new ListBox();
        this.addButton = new Button();
        this.removeButton = new Button();
        this.okButton = new Button();
        this.nameLabel = new Label();
        this.nameTextBox = new TextBox();
        this.moveScrollBar = new VScrollBar();
        this.layerNamesListBox = new ListBox();
        this.layerNamesLabel = new Label();
        this.renameButton = new Button();
        this.layerTypesListBox = new ListBox();
        this.layerTypesLabel = new Label();
        this.layerTypeComboBox = new ComboBox();
        this.flagsListBox = new ListBox();
        this.flagsLabel = new Label();
        this.saveCheckBox = new CheckBox();
        this.savePathTextBox = new TextBox();
        this.savePathLabel = new Label();
        this.browseSaveButton = new Button();
        base.SuspendLayout();
        this.openFileDialog.Filter = jjkxj.mudtt(66541);
        this.openFileDialog.Title = jjkxj.mudtt(66122);
        this.filesLabel.AutoSize = true;
        this.filesLabel.Location = new Point(29, 9);
        this.filesLabel.Name = jjkxj.mudtt(66139);
        this.filesLabel.Size = new Size(222, 13);
        this.filesLabel.TabIndex = 0;
        this.filesLabel.Text = jjkxj.mudtt(66130);
        this.filesListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.filesListBox.FormattingEnabled = true;
        this.filesListBox.Location = new Point(32, 25);
        this.filesListBox.Name = jjkxj.mudtt(66246);
        this.filesListBox.Size = new Size(321, 212);
        this.filesListBox.TabIndex = 1;
        this.filesListBox.SelectedIndexChanged += this.FilesListBox_SelectedIndexChanged;
        this.addButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.addButton.Location = new Point(667, 25);
        this.addButton.Name = jjkxj.mudtt(66259);
        this.addButton.Size = new Size(75, 23);
        this.addButton.TabIndex = 8;
        this.addButton.Text = jjkxj.mudtt(66861);
        this.addButton.UseVisualStyleBackColor = true;
        this.addButton.Click += this.AddButton_Click;
        this.removeButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.removeButton.Location = new Point(667, 54);
        this.removeButton.Name = jjkxj.mudtt(66852);
        this.removeButton.Size = new Size(75, 23);
        this.removeButton.TabIndex = 9;
        this.removeButton.Text = jjkxj.mudtt(66865);
        this.removeButton.UseVisualStyleBackColor = true;
        this.removeButton.Click += this.RemoveButton_Click;
        this.okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.okButton.Location = new Point(667, 318);
        this.okButton.Name = jjkxj.mudtt(66824);
        this.okButton.Size = new Size(75, 23);
        this.okButton.TabIndex = 10;
        this.okButton.Text = jjkxj.mudtt(66817);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += this.OkButton_Click;
        this.nameLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
        this.nameLabel.AutoSize = true;
        this.nameLabel.Location = new Point(29, 260);
        this.nameLabel.Name = jjkxj.mudtt(66820);
        this.nameLabel.Size = new Size(60, 13);
        this.nameLabel.TabIndex = 6;
        this.nameLabel.Text = jjkxj.mudtt(66843);
        this.nameTextBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.nameTextBox.Location = new Point(32, 276);
        this.nameTextBox.Name = jjkxj.mudtt(66839);
        this.nameTextBox.Size = new Size(629, 20);
        this.nameTextBox.TabIndex = 7;
        this.nameTextBox.Text = jjkxj.mudtt(66941);
        this.moveScrollBar.Location = new Point(9, 25);
        this.moveScrollBar.Maximum = 10;
        this.moveScrollBar.Minimum = -10;
        this.moveScrollBar.Name = jjkxj.mudtt(66933);
        this.moveScrollBar.Size = new Size(20, 36);
        this.moveScrollBar.TabIndex = 11;
        this.moveScrollBar.ValueChanged += this.MoveScrollBar_ValueChanged;
        this.layerNamesListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
        this.layerNamesListBox.FormattingEnabled = true;
        this.layerNamesListBox.Location = new Point(359, 25);
        this.layerNamesListBox.Name = jjkxj.mudtt(66906);
        this.layerNamesListBox.Size = new Size(109, 212);
        this.layerNamesListBox.TabIndex = 12;
        this.layerNamesListBox.SelectedIndexChanged += this.LayerNamesListBox_SelectedIndexChanged;
        this.layerNamesLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.layerNamesLabel.AutoSize = true;
        this.layerNamesLabel.Location = new Point(358, 9);
        this.layerNamesLabel.Name = jjkxj.mudtt(66987);
        this.layerNamesLabel.Size = new Size(62, 13);
        this.layerNamesLabel.TabIndex = 13;
        this.layerNamesLabel.Text = jjkxj.mudtt(66947);
        this.renameButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.renameButton.Location = new Point(667, 83);
        this.renameButton.Name = jjkxj.mudtt(66974);
        this.renameButton.Size = new Size(75, 23);
        this.renameButton.TabIndex = 14;
        this.renameButton.Text = jjkxj.mudtt(67042);
        this.renameButton.UseVisualStyleBackColor = true;
        this.renameButton.Click += this.RenameButton_Click;
        this.layerTypesListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
        this.layerTypesListBox.FormattingEnabled = true;
        this.layerTypesListBox.Location = new Point(474, 25);
        this.layerTypesListBox.Name = jjkxj.mudtt(67071);
        this.layerTypesListBox.Size = new Size(98, 212);
        this.layerTypesListBox.TabIndex = 15;
        this.layerTypesListBox.MouseClick += this.LayerTypesListBox_MouseClick;
        this.layerTypesLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.layerTypesLabel.AutoSize = true;
        this.layerTypesLabel.Location = new Point(473, 9);
        this.layerTypesLabel.Name = jjkxj.mudtt(67008);
        this.layerTypesLabel.Size = new Size(56, 13);
        this.layerTypesLabel.TabIndex = 16;
        this.layerTypesLabel.Text = jjkxj.mudtt(67015);
        this.layerTypeComboBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.layerTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.layerTypeComboBox.FormattingEnabled = true;
        this.layerTypeComboBox.Location = new Point(476, 249);
        this.layerTypeComboBox.Name = jjkxj.mudtt(67026);
        this.layerTypeComboBox.Size = new Size(75, 21);
        this.layerTypeComboBox.TabIndex = 17;
        this.layerTypeComboBox.Visible = false;
        this.layerTypeComboBox.SelectedIndexChanged += this.LayerTypeComboBox_SelectedIndexChanged;
        this.flagsListBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right);
        this.flagsListBox.FormattingEnabled = true;
        this.flagsListBox.Location = new Point(578, 25);
        this.flagsListBox.Name = jjkxj.mudtt(66596);
        this.flagsListBox.Size = new Size(83, 212);
        this.flagsListBox.TabIndex = 18;
        this.flagsListBox.MouseClick += this.FlagsListBox_MouseClick;
        this.flagsLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
        this.flagsLabel.AutoSize = true;
        this.flagsLabel.Location = new Point(575, 9);
        this.flagsLabel.Name = jjkxj.mudtt(66613);
        this.flagsLabel.Size = new Size(56, 13);
        this.flagsLabel.TabIndex = 19;
        this.flagsLabel.Text = jjkxj.mudtt(66572);
        this.saveCheckBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.saveCheckBox.AutoSize = true;
        this.saveCheckBox.Location = new Point(578, 321);
        this.saveCheckBox.Name = jjkxj.mudtt(66567);
        this.saveCheckBox.Size = new Size(83, 17);
        this.saveCheckBox.TabIndex = 20;
        this.saveCheckBox.Text = jjkxj.mudtt(66661);
        this.saveCheckBox.UseVisualStyleBackColor = true;
        this.savePathTextBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
        this.savePathTextBox.Location = new Point(32, 318);
        this.savePathTextBox.Name = jjkxj.mudtt(66673);
        this.savePathTextBox.Size = new Size(519, 20);
        this.savePathTextBox.TabIndex = 21;
        this.savePathLabel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
        this.savePathLabel.AutoSize = true;
        this.savePathLabel.Location = new Point(29, 302);
        this.savePathLabel.Name = jjkxj.mudtt(66642);
        this.savePathLabel.Size = new Size(114, 13);
        this.savePathLabel.TabIndex = 22;
        this.savePathLabel.Text = jjkxj.mudtt(66746);
        this.browseSaveButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
        this.browseSaveButton.Location = new Point(547, 318);
        this.browseSaveButton.Name = jjkxj.mudtt(66690);
        this.browseSaveButton.Size = new Size(25, 20);
        this.browseSaveButton.TabIndex = 23;
        this.browseSaveButton.Text = jjkxj.mudtt(67496);
        this.browseSaveButton.UseVisualStyleBackColor = true;
        this.browseSaveButton.Click += this.BrowseSaveButton_Click;
        base.AutoScaleDimensions = new SizeF(6f, 13f);
        base.AutoScaleMode = AutoScaleMode.Font;
        base.ClientSize = new Size(754, 351);
        base.Controls.Add(this.browseSaveButton);
        base.Controls.Add(this.savePathLabel);
        base.Controls.Add(this.savePathTextBox);
        base.Controls.Add(this.saveCheckBox);
        base.Controls.Add(this.flagsLabel);
        base.Controls.Add(this.flagsListBox);
        base.Controls.Add(this.layerTypeComboBox);
        base.Controls.Add(this.layerTypesLabel);
        base.Controls.Add(this.layerTypesListBox);
        base.Controls.Add(this.renameButton);
        base.Controls.Add(this.layerNamesLabel);
        base.Controls.Add(this.layerNamesListBox);
        base.Controls.Add(this.moveScrollBar);
        base.Controls.Add(this.nameTextBox);
        base.Controls.Add(this.nameLabel);
        base.Controls.Add(this.okButton);
        base.Controls.Add(this.removeButton);
        base.Controls.Add(this.addButton);
        base.Controls.Add(this.filesListBox);
        base.Controls.Add(this.filesLabel);
        base.Name = jjkxj.mudtt(67500);
        base.ShowIcon = false;
        this.Text = jjkxj.mudtt(67513);
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
