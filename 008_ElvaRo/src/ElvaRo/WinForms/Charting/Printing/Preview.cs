/*
 * Implements a print preview window for a LightningChart that lets the user set title and footer
 * texts and fonts, orientation, margins in millimetres, raster or vector output, fill options and
 * the target printer. The constructor builds a shared PageSettings and PrintDocument and hands
 * both, together with a PrintSettingsStore, to a PrintProvider that renders the preview and
 * performs the print. Control handlers copy each change into the provider and the settings store
 * and then call MarkChanged, which flags the provider for a forced update and enables the Refresh
 * button. The preview is re-rendered only on Shown, Refresh, printer properties, or a preview
 * timer tick. ApplySettings and ReadSettings let the hosting code push options in and read the
 * user's choices back out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting.Printing
{
    /// <summary>
    /// Dialog holding the preview control and its option controls; it owns the PrintProvider and
    /// PrintDocument and disposes them.
    /// </summary>
    [Description("Print preview and settings.")]
    internal class Preview : Form
    {
        /// <summary>
        /// GlobalLock, GlobalUnlock and GlobalFree manage the movable DEVMODE memory handle
        /// returned by PrinterSettings.GetHdevmode.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalFree(IntPtr hMem);

        /// <summary>
        /// With fMode 0 this returns the byte size a DEVMODE buffer for the named printer needs;
        /// with prompt and output flags it shows the driver's properties dialog and writes the
        /// result into pDevModeOutput.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", CallingConvention = CallingConvention.StdCall, SetLastError = true, ExactSpelling = true)]
        private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        private IContainer components;
        private Label titleLabel;
        private TextBox titleTextBox;
        private Label descriptionLabel;
        private TextBox descriptionTextBox;
        private Button printButton;
        private RadioButton portraitRadioButton;
        private RadioButton landscapeRadioButton;
        private GroupBox orientationGroupBox;
        private GroupBox printerGroupBox;
        private Button printerPropertiesButton;
        private ComboBox printerComboBox;
        private CheckBox keepAspectRatioCheckBox;
        private GroupBox marginsGroupBox;
        private NumericUpDown bottomMarginUpDown;
        private NumericUpDown rightMarginUpDown;
        private NumericUpDown leftMarginUpDown;
        private NumericUpDown topMarginUpDown;
        private PrintPreviewControl printPreviewControl;
        private GroupBox formatGroupBox;
        private Button titleFontButton;
        private Button descriptionFontButton;
        private FontDialog fontDialog;
        private CheckBox doubleResolutionCheckBox;
        private RadioButton bitmapRadioButton;
        private RadioButton vectorRadioButton;
        private Label marginLabel1;
        private Label marginLabel2;
        private Label marginLabel3;
        private Label marginLabel4;
        private Button closeButton;
        private CheckBox backgroundFillCheckBox;
        private CheckBox graphFillCheckBox;
        private Button refreshButton;
        /// <summary>
        /// Single PageSettings instance shared with the PrintProvider; the margin, orientation and
        /// printer-properties handlers mutate it in place, and its margins are in hundredths of an
        /// inch.
        /// </summary>
        private System.Drawing.Printing.PageSettings pageSettings;
        private PrintDocument printDocument;
        private PageSetupDialog pageSetupDialog;
        /// <summary>
        /// Renders the preview and does the printing; created in the constructor, so any handler
        /// that calls MarkChanged before then would dereference null.
        /// </summary>
        private PrintProvider printer;

        /// <summary>
        /// Stored from the constructor argument.
        /// </summary>
        internal bool isDialog;
        /// <summary>
        /// The chart being previewed; cleared in Preview_FormClosed, so ProcessDialogKey reads it
        /// only while the window is open.
        /// </summary>
        private LightningChart chart;
        /// <summary>
        /// Holds the user's print choices; every option handler writes its value here as well as
        /// into the printer.
        /// </summary>
        private PrintSettingsStore settings;

        /// <summary>
        /// Copies the stored background and graph fill flags into their check boxes; the
        /// assignments raise the CheckedChanged handlers, which push the same values into the
        /// printer and call MarkChanged.
        /// </summary>
        private void ApplyFillSettings()
        {
            ComponentResourceManager compInit = new ComponentResourceManager(typeof(Preview));
            compInit.ApplyResources(this.titleLabel, StringTable.Get(55013));
            backgroundFillCheckBox.Checked = settings.PrintBackground;
            backgroundFillCheckBox.CheckState = settings.PrintBackground ? CheckState.Checked : CheckState.Unchecked;
            graphFillCheckBox.Checked = settings.PrintGraph;
            graphFillCheckBox.CheckState = settings.PrintGraph ? CheckState.Checked : CheckState.Unchecked;
        }

        private void VectorRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            printer.RasterExport = !this.vectorRadioButton.Checked;
            doubleResolutionCheckBox.Enabled = !this.vectorRadioButton.Checked;
            settings.RasterExport = printer.RasterExport;
            this.MarkChanged();
        }

        /// <summary>
        /// One-shot refresh: the timer is stopped first so each Start produces exactly one
        /// UpdatePageSettings call, one second later.
        /// </summary>
        private void PreviewTimer_Tick(object sender, EventArgs e)
        {
            previewTimer.Stop();
            printer.UpdatePageSettings(pageSettings);
        }

        /// <summary>
        /// Interval is in milliseconds, so a tick follows one second after Start.
        /// </summary>
        private System.Windows.Forms.Timer previewTimer = new System.Windows.Forms.Timer() { Interval = 1000 };

        /// <summary>
        /// Release all resources used by this window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed children are disposed only on an explicit Dispose; the references are nulled
            // in both paths so OnPrintRequest's null check skips a disposed printer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (printer != null)
                {
                    printer.Dispose();
                }
                if (printDocument != null)
                {
                    printDocument.Dispose();
                }
            }
            printer = null;
            printDocument = null;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Preview));
            this.titleLabel = new System.Windows.Forms.Label();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.printButton = new System.Windows.Forms.Button();
            this.portraitRadioButton = new System.Windows.Forms.RadioButton();
            this.landscapeRadioButton = new System.Windows.Forms.RadioButton();
            this.orientationGroupBox = new System.Windows.Forms.GroupBox();
            this.printerGroupBox = new System.Windows.Forms.GroupBox();
            this.printerPropertiesButton = new System.Windows.Forms.Button();
            this.printerComboBox = new System.Windows.Forms.ComboBox();
            this.titleFontButton = new System.Windows.Forms.Button();
            this.descriptionFontButton = new System.Windows.Forms.Button();
            this.keepAspectRatioCheckBox = new System.Windows.Forms.CheckBox();
            this.backgroundFillCheckBox = new System.Windows.Forms.CheckBox();
            this.graphFillCheckBox = new System.Windows.Forms.CheckBox();
            this.marginsGroupBox = new System.Windows.Forms.GroupBox();
            this.marginLabel1 = new System.Windows.Forms.Label();
            this.marginLabel2 = new System.Windows.Forms.Label();
            this.marginLabel3 = new System.Windows.Forms.Label();
            this.marginLabel4 = new System.Windows.Forms.Label();
            this.bottomMarginUpDown = new System.Windows.Forms.NumericUpDown();
            this.rightMarginUpDown = new System.Windows.Forms.NumericUpDown();
            this.leftMarginUpDown = new System.Windows.Forms.NumericUpDown();
            this.topMarginUpDown = new System.Windows.Forms.NumericUpDown();
            this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
            this.formatGroupBox = new System.Windows.Forms.GroupBox();
            this.vectorRadioButton = new System.Windows.Forms.RadioButton();
            this.doubleResolutionCheckBox = new System.Windows.Forms.CheckBox();
            this.bitmapRadioButton = new System.Windows.Forms.RadioButton();
            this.fontDialog = new System.Windows.Forms.FontDialog();
            this.closeButton = new System.Windows.Forms.Button();
            this.refreshButton = new System.Windows.Forms.Button();
            this.orientationGroupBox.SuspendLayout();
            this.printerGroupBox.SuspendLayout();
            this.marginsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bottomMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.topMarginUpDown)).BeginInit();
            this.formatGroupBox.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.titleLabel, StringTable.Get(54846));
            this.titleLabel.Name = StringTable.Get(54846);
            resources.ApplyResources(this.titleTextBox, StringTable.Get(54824));
            this.titleTextBox.Name = StringTable.Get(54824);
            this.titleTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_KeyPress);
            this.titleTextBox.Leave += new System.EventHandler(this.TitleTextBox_Leave);
            resources.ApplyResources(this.descriptionLabel, StringTable.Get(54810));
            this.descriptionLabel.Name = StringTable.Get(54810);
            resources.ApplyResources(this.descriptionTextBox, StringTable.Get(54792));
            this.descriptionTextBox.Name = StringTable.Get(54792);
            this.descriptionTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBox_KeyPress);
            this.descriptionTextBox.Leave += new System.EventHandler(this.DescriptionTextBox_Leave);
            resources.ApplyResources(this.printButton, StringTable.Get(54868));
            this.printButton.Name = StringTable.Get(54868);
            this.printButton.UseVisualStyleBackColor = true;
            this.printButton.Click += new System.EventHandler(this.PrintButton_Click);
            this.portraitRadioButton.Checked = true;
            resources.ApplyResources(this.portraitRadioButton, StringTable.Get(54860));
            this.portraitRadioButton.Name = StringTable.Get(54860);
            this.portraitRadioButton.TabStop = true;
            this.portraitRadioButton.UseVisualStyleBackColor = true;
            this.portraitRadioButton.CheckedChanged += new System.EventHandler(this.Orientation_CheckedChanged);
            resources.ApplyResources(this.landscapeRadioButton, StringTable.Get(55681));
            this.landscapeRadioButton.Name = StringTable.Get(55681);
            this.landscapeRadioButton.UseVisualStyleBackColor = true;
            this.landscapeRadioButton.CheckedChanged += new System.EventHandler(this.Orientation_CheckedChanged);
            this.orientationGroupBox.Controls.Add(this.portraitRadioButton);
            this.orientationGroupBox.Controls.Add(this.landscapeRadioButton);
            resources.ApplyResources(this.orientationGroupBox, StringTable.Get(55761));
            this.orientationGroupBox.Name = StringTable.Get(55761);
            this.orientationGroupBox.TabStop = false;
            this.printerGroupBox.Controls.Add(this.printerPropertiesButton);
            this.printerGroupBox.Controls.Add(this.printerComboBox);
            resources.ApplyResources(this.printerGroupBox, StringTable.Get(55584));
            this.printerGroupBox.Name = StringTable.Get(55584);
            this.printerGroupBox.TabStop = false;
            resources.ApplyResources(this.printerPropertiesButton, StringTable.Get(55568));
            this.printerPropertiesButton.Name = StringTable.Get(55568);
            this.printerPropertiesButton.UseVisualStyleBackColor = true;
            this.printerPropertiesButton.Click += new System.EventHandler(this.PrinterPropertiesButton_Click);
            this.printerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.printerComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.printerComboBox, StringTable.Get(55566));
            this.printerComboBox.Name = StringTable.Get(55566);
            this.printerComboBox.SelectedIndexChanged += new System.EventHandler(this.PrinterComboBox_SelectedIndexChanged);
            resources.ApplyResources(this.titleFontButton, StringTable.Get(55638));
            this.titleFontButton.Name = StringTable.Get(55638);
            this.titleFontButton.UseVisualStyleBackColor = true;
            this.titleFontButton.Click += new System.EventHandler(this.TitleFontButton_Click);
            resources.ApplyResources(this.descriptionFontButton, StringTable.Get(55464));
            this.descriptionFontButton.Name = StringTable.Get(55464);
            this.descriptionFontButton.UseVisualStyleBackColor = true;
            this.descriptionFontButton.Click += new System.EventHandler(this.DescriptionFontButton_Click);
            this.keepAspectRatioCheckBox.Checked = true;
            this.keepAspectRatioCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            resources.ApplyResources(this.keepAspectRatioCheckBox, StringTable.Get(55431));
            this.keepAspectRatioCheckBox.Name = StringTable.Get(55431);
            this.keepAspectRatioCheckBox.UseVisualStyleBackColor = true;
            this.keepAspectRatioCheckBox.CheckedChanged += new System.EventHandler(this.KeepAspectRatio_CheckedChanged);
            resources.ApplyResources(this.backgroundFillCheckBox, StringTable.Get(55528));
            this.backgroundFillCheckBox.Name = StringTable.Get(55528);
            this.backgroundFillCheckBox.UseVisualStyleBackColor = true;
            this.backgroundFillCheckBox.CheckedChanged += new System.EventHandler(this.BackgroundFill_CheckedChanged);
            resources.ApplyResources(this.graphFillCheckBox, StringTable.Get(55331));
            this.graphFillCheckBox.Name = StringTable.Get(55331);
            this.graphFillCheckBox.UseVisualStyleBackColor = true;
            this.graphFillCheckBox.CheckedChanged += new System.EventHandler(this.GraphFill_CheckedChanged);
            this.marginsGroupBox.Controls.Add(this.marginLabel1);
            this.marginsGroupBox.Controls.Add(this.marginLabel2);
            this.marginsGroupBox.Controls.Add(this.marginLabel3);
            this.marginsGroupBox.Controls.Add(this.marginLabel4);
            this.marginsGroupBox.Controls.Add(this.bottomMarginUpDown);
            this.marginsGroupBox.Controls.Add(this.rightMarginUpDown);
            this.marginsGroupBox.Controls.Add(this.leftMarginUpDown);
            this.marginsGroupBox.Controls.Add(this.topMarginUpDown);
            resources.ApplyResources(this.marginsGroupBox, StringTable.Get(55409));
            this.marginsGroupBox.Name = StringTable.Get(55409);
            this.marginsGroupBox.TabStop = false;
            resources.ApplyResources(this.marginLabel1, StringTable.Get(55393));
            this.marginLabel1.Name = StringTable.Get(55393);
            resources.ApplyResources(this.marginLabel2, StringTable.Get(55400));
            this.marginLabel2.Name = StringTable.Get(55400);
            resources.ApplyResources(this.marginLabel3, StringTable.Get(55377));
            this.marginLabel3.Name = StringTable.Get(55377);
            resources.ApplyResources(this.marginLabel4, StringTable.Get(55362));
            this.marginLabel4.Name = StringTable.Get(55362);
            resources.ApplyResources(this.bottomMarginUpDown, StringTable.Get(56234));
            this.bottomMarginUpDown.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.bottomMarginUpDown.Name = StringTable.Get(56234);
            resources.ApplyResources(this.rightMarginUpDown, StringTable.Get(56192));
            this.rightMarginUpDown.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.rightMarginUpDown.Name = StringTable.Get(56192);
            resources.ApplyResources(this.leftMarginUpDown, StringTable.Get(56313));
            this.leftMarginUpDown.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.leftMarginUpDown.Name = StringTable.Get(56313);
            resources.ApplyResources(this.topMarginUpDown, StringTable.Get(56276));
            this.topMarginUpDown.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.topMarginUpDown.Name = StringTable.Get(56276);
            resources.ApplyResources(this.printPreviewControl, StringTable.Get(56050));
            this.printPreviewControl.Name = StringTable.Get(56050);
            this.formatGroupBox.Controls.Add(this.keepAspectRatioCheckBox);
            this.formatGroupBox.Controls.Add(this.vectorRadioButton);
            this.formatGroupBox.Controls.Add(this.backgroundFillCheckBox);
            this.formatGroupBox.Controls.Add(this.graphFillCheckBox);
            this.formatGroupBox.Controls.Add(this.doubleResolutionCheckBox);
            this.formatGroupBox.Controls.Add(this.bitmapRadioButton);
            resources.ApplyResources(this.formatGroupBox, StringTable.Get(56028));
            this.formatGroupBox.Name = StringTable.Get(56028);
            this.formatGroupBox.TabStop = false;
            resources.ApplyResources(this.vectorRadioButton, StringTable.Get(55863));
            this.vectorRadioButton.Name = StringTable.Get(55863);
            this.vectorRadioButton.UseVisualStyleBackColor = true;
            this.vectorRadioButton.CheckedChanged += new System.EventHandler(this.Format_CheckedChanged);
            resources.ApplyResources(this.doubleResolutionCheckBox, StringTable.Get(55832));
            this.doubleResolutionCheckBox.Name = StringTable.Get(55832);
            this.doubleResolutionCheckBox.UseVisualStyleBackColor = true;
            this.doubleResolutionCheckBox.CheckedChanged += new System.EventHandler(this.DoubleResolution_CheckedChanged);
            this.bitmapRadioButton.Checked = true;
            resources.ApplyResources(this.bitmapRadioButton, StringTable.Get(56831));
            this.bitmapRadioButton.Name = StringTable.Get(56831);
            this.bitmapRadioButton.TabStop = true;
            this.bitmapRadioButton.UseVisualStyleBackColor = true;
            this.bitmapRadioButton.CheckedChanged += new System.EventHandler(this.Format_CheckedChanged);
            this.fontDialog.Font = new System.Drawing.Font(StringTable.Get(56666), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            resources.ApplyResources(this.closeButton, StringTable.Get(56643));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = StringTable.Get(56643);
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.CloseButton_Click);
            resources.ApplyResources(this.refreshButton, StringTable.Get(56653));
            this.refreshButton.Name = StringTable.Get(56653);
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            resources.ApplyResources(this, StringTable.Get(56486));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.descriptionFontButton);
            this.Controls.Add(this.titleFontButton);
            this.Controls.Add(this.formatGroupBox);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.printButton);
            this.Controls.Add(this.printPreviewControl);
            this.Controls.Add(this.marginsGroupBox);
            this.Controls.Add(this.printerGroupBox);
            this.Controls.Add(this.orientationGroupBox);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.titleLabel);
            this.KeyPreview = true;
            this.Name = StringTable.Get(56448);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.Preview_Shown);
            this.orientationGroupBox.ResumeLayout(false);
            this.printerGroupBox.ResumeLayout(false);
            this.marginsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bottomMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rightMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.leftMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.topMarginUpDown)).EndInit();
            this.formatGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// F1 goes to the chart first; returning true when the chart handles it stops the key from
        /// reaching the default dialog-key processing.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.F1 && chart.OnPrintPreviewF1Pressed(this))
            {
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Preview"/> class.
        /// </summary>
        public Preview(
            LightningChart lightningChart,
            string title,
            string description,
            bool isDialog,
            ChartUpdateTypes updateType,
            bool autoUpdate)
        {
            // Controls must exist before anything below reads or sets them, and the handlers wired
            // in InitializeComponent start firing from the assignments that follow.
            this.InitializeComponent();
            this.Load += new System.EventHandler(this.Preview_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Preview_FormClosed);
            this.isDialog = isDialog;
            this.chart = lightningChart; //store the original chart

            // The store supplies the saved margins, which seed the new PageSettings before the
            // printer ever sees it.
            this.settings = new PrintSettingsStore();
            //setup default options
            this.pageSettings = new System.Drawing.Printing.PageSettings();
            this.printDocument = new PrintDocument();
            pageSettings.Margins.Left = this.settings.marginLeft;
            pageSettings.Margins.Top = this.settings.marginTop;
            pageSettings.Margins.Right = this.settings.marginRight;
            pageSettings.Margins.Bottom = this.settings.marginBottom;
            // The preview control pages through the same PrintDocument that the PrintProvider
            // later prints.
            printPreviewControl.Document = printDocument;

            // An empty or null title argument falls back to the saved heading; the description
            // uses the saved footer the same way.
            if (!string.IsNullOrEmpty(title))
            {
                this.titleTextBox.Text = title;
            }
            else
            {
                this.titleTextBox.Text = this.settings.Heading;
            }

            if (!string.IsNullOrEmpty(description))
            {
                this.descriptionTextBox.Text = description;
            }
            else
            {
                this.descriptionTextBox.Text = this.settings.Footer;
            }

            // Built only after the page settings, document and store are ready, since it receives
            // all of them.
            this.printer = new PrintProvider(
                this,
                this.printPreviewControl,
                lightningChart,
                this.pageSettings,
                this.printDocument,
                this.settings,
                updateType,
                autoUpdate);

            // Must follow printer creation: StoreTexts calls MarkChanged, which writes to the
            // printer.
            this.StoreTexts();

            // The printer name is read before the list is filled; selecting it afterwards raises
            // PrinterComboBox_SelectedIndexChanged, which writes the same name back to the
            // document.
            var tempPrinter = printDocument.PrinterSettings.PrinterName;

            foreach (var installedPrinter in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                this.printerComboBox.Items.Add(installedPrinter);

            this.printerComboBox.SelectedItem = tempPrinter;

            // Margin up-downs are filled before their ValueChanged handlers are attached, so
            // loading them does not convert millimetres back into the page margins.
            UpdateMarginControls();
            this.bottomMarginUpDown.ValueChanged += new System.EventHandler(Margin_ValueChanged);
            this.leftMarginUpDown.ValueChanged += new System.EventHandler(Margin_ValueChanged);
            this.rightMarginUpDown.ValueChanged += new System.EventHandler(Margin_ValueChanged);
            this.topMarginUpDown.ValueChanged += new System.EventHandler(Margin_ValueChanged);

            // The 3D view hides the graph fill option and moves the double resolution box up into
            // its slot.
            if (lightningChart.ActiveView == ActiveView.View3D)
            {
                this.graphFillCheckBox.Enabled = false;
                this.graphFillCheckBox.Visible = false;
                this.doubleResolutionCheckBox.Top = this.graphFillCheckBox.Top;
            }

            // Only XY, Smith and Polar charts may choose between bitmap and vector; every other
            // chart type is forced to bitmap below.
            var suitableForPrintSizeSelection =
                lightningChart.m_chartType == ActiveView.ViewXY ||
                lightningChart.m_chartType == ActiveView.ViewSmith ||
                lightningChart.m_chartType == ActiveView.ViewPolar;

            this.bitmapRadioButton.Enabled = suitableForPrintSizeSelection;
            this.vectorRadioButton.Enabled = suitableForPrintSizeSelection;
            if (suitableForPrintSizeSelection)
            {
                // Checking one radio button raises Format_CheckedChanged, which only acts when the
                // printer's raster mode differs from the bitmap button.
                this.bitmapRadioButton.Checked = this.settings.RasterExport;
                this.vectorRadioButton.Checked = !this.settings.RasterExport;
            }
            else
            {
                this.bitmapRadioButton.Checked = true;
                this.vectorRadioButton.Checked = false;
            }

            // Aspect ratio cannot be toggled when the chart's lmtbt is a ViewRoundBase.
            this.keepAspectRatioCheckBox.Enabled = !(lightningChart.lmtbt is ElvaRo.WinForms.Charting.Views.ViewRound.ViewRoundBase);

            this.previewTimer.Tick += this.PreviewTimer_Tick;
        }

        /// <summary>
        /// Restores saved options into the controls once the window loads; each assignment may
        /// raise its CheckedChanged handler, which forwards the value to the printer.
        /// </summary>
        private void Preview_Load(object sender, EventArgs e)
        {
            this.ApplyFillSettings();
            var backgroundFill = this.settings.PrintBackground;
            var graphFill = this.settings.PrintGraph;
            var doubleResolution = this.settings.HighResolution;
            var landscape = this.settings.Landscape;
            var keepAspectRatio = this.settings.KeepAspectRatio;

            this.backgroundFillCheckBox.Checked = backgroundFill;
            this.backgroundFillCheckBox.CheckState = backgroundFill ? CheckState.Checked : CheckState.Unchecked;
            this.graphFillCheckBox.Checked = graphFill;
            this.graphFillCheckBox.CheckState = graphFill ? CheckState.Checked : CheckState.Unchecked;
            this.doubleResolutionCheckBox.Checked = doubleResolution;
            this.doubleResolutionCheckBox.CheckState = doubleResolution ? CheckState.Checked : CheckState.Unchecked;
            // Landscape is set before portrait; Orientation_CheckedChanged compares against
            // pageSettings, so the second, mirroring change does nothing.
            this.landscapeRadioButton.Checked = landscape;
            this.portraitRadioButton.Checked = !landscape;
            this.keepAspectRatioCheckBox.Checked = keepAspectRatio;
            this.keepAspectRatioCheckBox.CheckState = keepAspectRatio ? CheckState.Checked : CheckState.Unchecked;

            // Disabled last because the handlers fired by the assignments above call MarkChanged,
            // which enables it.
            this.refreshButton.Enabled = false;
        }

        /// <summary>
        /// The first render happens only once the window is visible, after the raster mode has been
        /// synced from the bitmap button.
        /// </summary>
        private void Preview_Shown(object sender, EventArgs e)
        {
            printer.RasterExport = this.bitmapRadioButton.Checked;
            doubleResolutionCheckBox.Enabled = this.bitmapRadioButton.Checked;
            this.RenderPreview();
        }

        /// <summary>
        /// Drops the chart reference and unhooks the margin handlers so later Value changes no
        /// longer reach the page settings.
        /// </summary>
        private void Preview_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.chart = null;
            this.FormClosed -= new System.Windows.Forms.FormClosedEventHandler(this.Preview_FormClosed);
            this.bottomMarginUpDown.ValueChanged -= new System.EventHandler(this.Margin_ValueChanged);
            this.leftMarginUpDown.ValueChanged -= new System.EventHandler(this.Margin_ValueChanged);
            this.rightMarginUpDown.ValueChanged -= new System.EventHandler(this.Margin_ValueChanged);
            this.topMarginUpDown.ValueChanged -= new System.EventHandler(this.Margin_ValueChanged);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shows the printer driver's own properties dialog and, on OK, copies the returned DEVMODE
        /// into both the printer settings and the page settings.
        /// </summary>
        private void PrinterPropertiesButton_Click(object sender, EventArgs e)
        {
            // Combined flags equal 6: prompt the user and write the result into the output buffer.
            const int DM_IN_PROMPT = 4;
            const int DM_OUT_BUFFER = 2;
            var printerSettings = this.printDocument.PrinterSettings;
            var hDevMode = printerSettings.GetHdevmode(this.pageSettings);
            var devModePointer = GlobalLock(hDevMode);
            // First call passes fMode 0 to learn the buffer size; the locked DEVMODE from
            // GetHdevmode is given as input.
            var buffer = Marshal.AllocHGlobal(DocumentProperties(this.Handle, System.IntPtr.Zero, printerSettings.PrinterName, System.IntPtr.Zero, devModePointer, 0));
            // A return of 1 means the user closed the driver dialog with OK; any other value
            // leaves all settings untouched.
            if (DocumentProperties(this.Handle, System.IntPtr.Zero, printerSettings.PrinterName, buffer, System.IntPtr.Zero, DM_IN_PROMPT | DM_OUT_BUFFER) == 1)
            {
                printerSettings.SetHdevmode(buffer);
                this.pageSettings.SetHdevmode(buffer);
                // The driver may have changed orientation, so the radio buttons are resynced;
                // their handler updates pageSettings only if it differs.
                if (this.pageSettings.Landscape)
                {
                    this.landscapeRadioButton.Checked = true;
                }
                else
                {
                    this.portraitRadioButton.Checked = true;
                }
                this.settings.Landscape = this.landscapeRadioButton.Checked;
                // Margins are reloaded from pageSettings and the preview is re-rendered
                // immediately rather than waiting for Refresh.
                this.UpdateMarginControls();
                this.printer.UpdatePageSettings(this.pageSettings);
            }
            // The DEVMODE handle and buffer are freed on both the OK and cancel paths.
            GlobalUnlock(hDevMode);
            GlobalFree(hDevMode);
            Marshal.FreeHGlobal(buffer);
        }

        /// <summary>
        /// Pushes options from the hosting code into the window: selects the printer, sets texts,
        /// margins in millimetres, hides sections per visibility flags and compacts the layout,
        /// then checks controls and mirrors the flags into the settings store.
        /// </summary>
        internal void ApplySettings(
            string printerName,
            string description,
            System.Windows.Forms.Padding margins,
            VisibilityState visibility,
            EnableState enableState)
        {

            // The printer is changed only when the name is already in the installed list; if
            // selecting it throws, the previous selection is restored.
            if (!string.IsNullOrEmpty(printerName) && printerName.Length > 0 && this.printerComboBox.Items.Contains(printerName))
            {
                string printerString = (string)this.printerComboBox.SelectedItem;
                try
                {
                    this.printerComboBox.SelectedItem = printerName;
                }
                catch
                { this.printerComboBox.SelectedItem = printerString; }
            }

            this.descriptionTextBox.Text = description;
            // Margins arrive in millimetres and feed the up-downs directly; each assignment raises
            // Margin_ValueChanged, which converts to hundredths of an inch in pageSettings.
            this.leftMarginUpDown.Value = margins.Left;
            this.topMarginUpDown.Value = margins.Top;
            this.rightMarginUpDown.Value = margins.Right;
            this.bottomMarginUpDown.Value = margins.Bottom;

            this.orientationGroupBox.Visible = visibility.HasFlag(VisibilityState.Orientation);
            this.marginsGroupBox.Visible = visibility.HasFlag(VisibilityState.Margins);
            // The format box stays visible if either its raster/vector part or its option check
            // boxes are wanted.
            this.formatGroupBox.Visible = visibility.HasFlag(VisibilityState.Format) || visibility.HasFlag(VisibilityState.Options);
            bitmapRadioButton.Visible = visibility.HasFlag(VisibilityState.Format);
            vectorRadioButton.Visible = visibility.HasFlag(VisibilityState.Format);
            portraitRadioButton.Enabled = visibility.HasFlag(VisibilityState.Orientation);
            landscapeRadioButton.Enabled = visibility.HasFlag(VisibilityState.Orientation);

            // Each hidden section moves the controls below it up by its height plus this 16-pixel
            // gap; moves add up, so hiding orientation and margins lifts the Refresh button by
            // both heights plus 32.
            var spacing = 16;
            if (!visibility.HasFlag(VisibilityState.Orientation))
            {
                int adjustDistance = this.orientationGroupBox.Height + spacing;
                foreach (Control item in new Control[] { this.marginsGroupBox, this.formatGroupBox, this.refreshButton })
                {
                    var location = item.Location; location.Y -= adjustDistance; item.Location = location;
                }
            }

            if (!visibility.HasFlag(VisibilityState.Margins))
            {
                int adjustDistance = this.marginsGroupBox.Height + spacing;
                foreach (Control item in new Control[] { this.formatGroupBox, this.refreshButton })
                {
                    var location = item.Location; location.Y -= adjustDistance; item.Location = location;
                }
            }

            // Format hidden but options shown: the option boxes slide up into the space of the
            // radio buttons, measured as the gap between the keep-aspect box and the bitmap
            // button, and the group box shrinks by the same amount.
            if (!visibility.HasFlag(VisibilityState.Format) && visibility.HasFlag(VisibilityState.Options))
            {
                var adjustDistance = this.keepAspectRatioCheckBox.Top - this.bitmapRadioButton.Top;
                foreach (Control item in new Control[] { this.doubleResolutionCheckBox, this.keepAspectRatioCheckBox, this.backgroundFillCheckBox, this.graphFillCheckBox, this.refreshButton })
                {
                    var location = item.Location; location.Y -= adjustDistance; item.Location = location;
                }

                this.formatGroupBox.Height -= adjustDistance;
            }
            else if (visibility.HasFlag(VisibilityState.Format) && !visibility.HasFlag(VisibilityState.Options))
            {
                // Format shown but options hidden: the shrink covers the span from the top of the
                // keep-aspect box to the bottom of the double resolution box, plus the gap.
                var itemHeight = this.doubleResolutionCheckBox.Bottom - this.keepAspectRatioCheckBox.Top + spacing;
                foreach (Control item in new Control[] { this.doubleResolutionCheckBox, this.keepAspectRatioCheckBox, this.backgroundFillCheckBox, this.graphFillCheckBox })
                {
                    item.Visible = false;
                }

                this.formatGroupBox.Height -= itemHeight;
                var location = this.refreshButton.Location; location.Y -= itemHeight; this.refreshButton.Location = location;
            }
            else if (!visibility.HasFlag(VisibilityState.Format) && !visibility.HasFlag(VisibilityState.Options))
            {
                // Nothing in the format box is wanted, so only the Refresh button moves up by the
                // box's full height.
                var location = this.refreshButton.Location;
                location.Y -= formatGroupBox.Height;
                this.refreshButton.Location = location;
            }

            // Portrait follows its flag and landscape is always its opposite; the same pairing
            // drives bitmap and vector.
            this.portraitRadioButton.Checked = enableState.HasFlag(EnableState.Portrait);
            this.landscapeRadioButton.Checked = !this.portraitRadioButton.Checked;
            this.bitmapRadioButton.Checked = enableState.HasFlag(EnableState.Bitmap);
            this.vectorRadioButton.Checked = !this.bitmapRadioButton.Checked;
            this.keepAspectRatioCheckBox.Checked = enableState.HasFlag(EnableState.KeepAspectRatio);
            this.backgroundFillCheckBox.Checked = enableState.HasFlag(EnableState.BackgroundFill);
            this.graphFillCheckBox.Checked = enableState.HasFlag(EnableState.GraphFill);
            this.doubleResolutionCheckBox.Checked = enableState.HasFlag(EnableState.DoubleResolution);

            this.settings.PrintBackground = enableState.HasFlag(EnableState.BackgroundFill);
            this.settings.HighResolution = enableState.HasFlag(EnableState.DoubleResolution);
            this.settings.PrintGraph = enableState.HasFlag(EnableState.GraphFill);
            this.settings.KeepAspectRatio = this.keepAspectRatioCheckBox.Checked;
            this.settings.Landscape = !this.portraitRadioButton.Checked;
            this.settings.RasterExport = this.bitmapRadioButton.Checked;

            this.settings.marginLeft = margins.Left;
            this.settings.marginTop = margins.Top;
            this.settings.marginRight = margins.Right;
            this.settings.marginBottom = margins.Bottom;

        }

        /// <summary>
        /// Reads the user's choices back out: printer name, footer text, margins in whole
        /// millimetres, and the option flags merged into the caller's EnableState.
        /// </summary>
        internal void ReadSettings(
            ref string printerName,
            ref string descriptionText,
            ref System.Windows.Forms.Padding margins,
            ref EnableState enableState)
        {

            printerName = (string)this.printerComboBox.SelectedItem;
            descriptionText = this.descriptionTextBox.Text;

            // A checked option ORs its flag in; an unchecked one ANDs with a mask of all other
            // flags, clearing just that bit and keeping every other bit the caller passed.
            if (this.portraitRadioButton.Checked) { enableState = enableState | EnableState.Portrait; }
            else { enableState = enableState & (EnableState.Bitmap | EnableState.BackgroundFill | EnableState.GraphFill | EnableState.KeepAspectRatio | EnableState.DoubleResolution | EnableState.None); }


            if (this.bitmapRadioButton.Checked) { enableState = enableState | EnableState.Bitmap; }
            else { enableState = enableState & (EnableState.BackgroundFill | EnableState.GraphFill | EnableState.KeepAspectRatio | EnableState.Portrait | EnableState.DoubleResolution | EnableState.None); }


            if (this.keepAspectRatioCheckBox.Checked) { enableState = enableState | EnableState.KeepAspectRatio; }
            else { enableState = enableState & (EnableState.Bitmap | EnableState.BackgroundFill | EnableState.GraphFill | EnableState.Portrait | EnableState.DoubleResolution | EnableState.None); }


            if (this.backgroundFillCheckBox.Checked) { enableState = enableState | EnableState.BackgroundFill; }
            else { enableState = enableState & (EnableState.Bitmap | EnableState.GraphFill | EnableState.KeepAspectRatio | EnableState.Portrait | EnableState.DoubleResolution | EnableState.None); }


            if (this.graphFillCheckBox.Checked) { enableState = enableState | EnableState.GraphFill; }
            else { enableState = enableState & (EnableState.Bitmap | EnableState.BackgroundFill | EnableState.KeepAspectRatio | EnableState.Portrait | EnableState.DoubleResolution | EnableState.None); }


            // Up-down values are decimal millimetres; the int cast drops any fraction.
            margins = new System.Windows.Forms.Padding((int)this.leftMarginUpDown.Value, (int)this.topMarginUpDown.Value, (int)this.rightMarginUpDown.Value, (int)this.bottomMarginUpDown.Value);
        }

        /// <summary>
        /// Updates the preview.
        /// </summary>
        internal void UpdatePreview()
        {
            this.printer.RasterExport = this.bitmapRadioButton.Checked;
            this.printer.UpdatePageSettings(pageSettings);
        }

        /// <summary>
        /// Saves both texts into the store and flags the preview as stale.
        /// </summary>
        private void StoreTexts()
        {
            this.settings.Heading = this.titleTextBox.Text;
            this.settings.Footer = this.descriptionTextBox.Text;
            this.MarkChanged();
        }

        /// <summary>
        /// Saves the printer's current heading and footer fonts into the store, each paired with
        /// true.
        /// </summary>
        private void StoreFonts()
        {
            this.settings.HeadingFont_Empty_ExplicitFontProvided = (true, this.printer.HeadingFont);
            this.settings.FooterFont_Empty_ExplicitFontProvided = (true, this.printer.FooterFont);
            this.MarkChanged();
        }

        // Whether the preview window is still shown (PrintProvider closes it after a real print).
        internal bool IsOpen { get { return !IsDisposed && Visible; } }

        // The chart's PrintPreview hooks this to the chart's captured-frame event (dialog.OnPrintRequest): the preview's printer
        // finishes its page.
        internal void OnPrintRequest()
        {
            if (this.printer != null)
            {
                this.printer.CompletePrint();
            }
        }

        /// <summary>
        /// Re-renders and disables Refresh until the next MarkChanged.
        /// </summary>
        internal void RefreshPreview()
        {
            this.printer.UpdatePageSettings(this.pageSettings);
            this.refreshButton.Enabled = false;
        }

        /// <summary>
        /// Margin controls are resynced from pageSettings first, then every option is read straight
        /// from the controls and passed to the printer together with the shared page settings.
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            this.UpdateMarginControls();
            this.printer.DoPrint(
                this.bitmapRadioButton.Checked ? ImageType.Raster : ImageType.Vector,
                this.backgroundFillCheckBox.Checked,
                this.graphFillCheckBox.Checked,
                this.doubleResolutionCheckBox.Checked,
                this.titleTextBox.Text,
                this.descriptionTextBox.Text,
                this.keepAspectRatioCheckBox.Checked,
                pageSettings);
        }

        private void RenderPreview()
        {
            this.printer.UpdatePageSettings(this.pageSettings);
        }

        /// <summary>
        /// Marks the preview as stale without redrawing it; the PrintProvider's force-update flag
        /// is set and Refresh becomes clickable.
        /// </summary>
        private void MarkChanged()
        {
            this.printer.mbForceUpdate = true;
            this.refreshButton.Enabled = true;
        }

        /// <summary>
        /// Page margins are hundredths of an inch; multiplying by 0.254 gives millimetres, so 100
        /// becomes 25.4 mm. NumericUpDown rejects a Value above its Maximum of 200 with an
        /// exception, which a margin above about 787 hundredths would reach.
        /// </summary>
        private void UpdateMarginControls()
        {
            this.bottomMarginUpDown.Value = pageSettings.Margins.Bottom * new decimal(254, 0, 0, false, 3);
            this.leftMarginUpDown.Value = pageSettings.Margins.Left * new decimal(254, 0, 0, false, 3);
            this.rightMarginUpDown.Value = pageSettings.Margins.Right * new decimal(254, 0, 0, false, 3);
            this.topMarginUpDown.Value = pageSettings.Margins.Top * new decimal(254, 0, 0, false, 3);
            this.MarkChanged();
        }

        /// <summary>
        /// Enter commits both texts to the printer and store; marking it handled keeps the text box
        /// from processing the key itself.
        /// </summary>
        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
                this.printer.Heading = this.titleTextBox.Text;
                this.printer.Footer = this.descriptionTextBox.Text;

                this.StoreTexts();
                this.MarkChanged();
            }
        }

        /// <summary>
        /// Both font buttons share one FontDialog, so the font last chosen becomes the starting
        /// font for the next choice.
        /// </summary>
        private void TitleFontButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == this.fontDialog.ShowDialog())
            {
                // A clone is stored so the printer's font is a separate object from the dialog's
                // own Font.
                this.printer.HeadingFont = (Font)this.fontDialog.Font.Clone();
                this.settings.HeadingFont_Empty_ExplicitFontProvided = (true, this.printer.HeadingFont);
                this.MarkChanged();
            }
        }

        private void DescriptionFontButton_Click(object sender, EventArgs e)
        {
            if (DialogResult.OK == this.fontDialog.ShowDialog())
            {
                this.printer.FooterFont = (Font)this.fontDialog.Font.Clone();
                this.settings.FooterFont_Empty_ExplicitFontProvided = (true, this.printer.FooterFont);
                this.MarkChanged();
            }
        }

        /// <summary>
        /// Both radio buttons raise this on one switch, one unchecking and one checking; the
        /// comparison with pageSettings makes the second call a no-op.
        /// </summary>
        private void Orientation_CheckedChanged(object sender, EventArgs e)
        {
            if (this.pageSettings.Landscape != this.landscapeRadioButton.Checked)
            {
                this.pageSettings.Landscape = this.landscapeRadioButton.Checked;
                this.settings.Landscape = this.pageSettings.Landscape;
                this.MarkChanged();
            }
        }

        /// <summary>
        /// Converts the changed up-down from millimetres to hundredths of an inch by dividing by
        /// 0.254 and truncating: 10 mm gives 39.37, stored as 39.
        /// </summary>
        private void Margin_ValueChanged(object sender, EventArgs e)
        {
            if (sender == this.bottomMarginUpDown)
            {
                this.pageSettings.Margins.Bottom = (int)(this.bottomMarginUpDown.Value / new decimal(254, 0, 0, false, 3));
                this.settings.marginBottom = this.pageSettings.Margins.Bottom;
            }
            else
            {
                if (sender == this.leftMarginUpDown)
                {
                    this.pageSettings.Margins.Left = (int)(this.leftMarginUpDown.Value / new decimal(254, 0, 0, false, 3));
                    this.settings.marginLeft = this.pageSettings.Margins.Left;
                }
                else
                {
                    if (sender == this.rightMarginUpDown)
                    {
                        this.pageSettings.Margins.Right = (int)(this.rightMarginUpDown.Value / new decimal(254, 0, 0, false, 3));
                        this.settings.marginRight = this.pageSettings.Margins.Right;
                    }
                    else
                    {
                        if (sender == this.topMarginUpDown)
                        {
                            this.pageSettings.Margins.Top = (int)(this.topMarginUpDown.Value / new decimal(254, 0, 0, false, 3));
                            this.settings.marginTop = this.pageSettings.Margins.Top;
                        }
                    }
                }
            }

            this.MarkChanged();
        }

        /// <summary>
        /// Each option handler follows one pattern: copy the control into the printer, copy the
        /// printer's value into the store, then mark the preview stale.
        /// </summary>
        private void KeepAspectRatio_CheckedChanged(object sender, EventArgs e)
        {
            this.printer.KeepAspectRatio = this.keepAspectRatioCheckBox.Checked;
            this.settings.KeepAspectRatio = this.printer.KeepAspectRatio;
            this.MarkChanged();
        }

        private void BackgroundFill_CheckedChanged(object sender, EventArgs e)
        {
            this.printer.PrintBackground = this.backgroundFillCheckBox.Checked;
            this.settings.PrintBackground = this.printer.PrintBackground;
            this.MarkChanged();
        }

        private void GraphFill_CheckedChanged(object sender, EventArgs e)
        {
            this.printer.PrintGraph = this.graphFillCheckBox.Checked;
            this.settings.PrintGraph = this.printer.PrintGraph;
            this.MarkChanged();
        }

        private void DoubleResolution_CheckedChanged(object sender, EventArgs e)
        {
            this.printer.HighResolution = this.doubleResolutionCheckBox.Checked;
            this.settings.HighResolution = this.printer.HighResolution;
            this.MarkChanged();
        }

        /// <summary>
        /// Marks stale before rendering so the PrintProvider is forced to rebuild the page even
        /// when nothing else changed.
        /// </summary>
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            this.MarkChanged();
            this.RenderPreview();
        }

        /// <summary>
        /// Sets the document's target printer from the selected list entry.
        /// </summary>
        private void PrinterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.printDocument.PrinterSettings.PrinterName = this.printerComboBox.SelectedItem.ToString();
        }

        /// <summary>
        /// Acts only when the raster mode actually changes, so the paired call from the other radio
        /// button does nothing.
        /// </summary>
        private void Format_CheckedChanged(object sender, EventArgs e)
        {
            if (this.printer.RasterExport != this.bitmapRadioButton.Checked)
            {
                this.printer.RasterExport = this.bitmapRadioButton.Checked;
                this.doubleResolutionCheckBox.Enabled = this.bitmapRadioButton.Checked;
                // Double resolution applies only to bitmap output; switching to vector clears it,
                // and that raises DoubleResolution_CheckedChanged, which turns high resolution off
                // in the printer.
                if (!this.bitmapRadioButton.Checked)
                {
                    this.doubleResolutionCheckBox.CheckState = CheckState.Unchecked;
                }
                this.settings.RasterExport = this.printer.RasterExport;
                // Reads the box after the possible clear above, so the store records false
                // whenever vector is chosen.
                this.settings.HighResolution = this.doubleResolutionCheckBox.Checked;
                this.MarkChanged();
            }
        }

        /// <summary>
        /// Leaving either text box commits both texts, so neither is lost when focus moves to
        /// another control.
        /// </summary>
        private void TitleTextBox_Leave(object sender, EventArgs e)
        {
            this.printer.Heading = this.titleTextBox.Text;
            this.printer.Footer = this.descriptionTextBox.Text;
            this.StoreTexts();
        }

        private void DescriptionTextBox_Leave(object sender, EventArgs e)
        {
            this.printer.Heading = this.titleTextBox.Text;
            this.printer.Footer = this.descriptionTextBox.Text;
            this.StoreTexts();
        }

        private void BitmapRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.printer.RasterExport = this.bitmapRadioButton.Checked;
            this.doubleResolutionCheckBox.Enabled = this.bitmapRadioButton.Checked;
            this.settings.RasterExport = this.printer.RasterExport;
            this.MarkChanged();
        }
    }
}
