using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Resources;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace ElvaRo.WinForms.Trader
{    
    public partial class TradingChart : DataAwareControl
    {       
        /// <summary>
        /// Builds the side toolbar: 30x30 controls stacked at x=2 with y 2, 34, 66, 98, 130 (32px
        /// pitch). Every indicator item shares IndicatorButton_Click, drawing tools
        /// ToolMenuItem_Click, so handlers must tell items apart by sender.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradingChart));
            this.TimeRangeBar = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.TimeRangeButton = new ElvaRo.WinForms.Trader.ToggleButton();
            this.IndicatorMenuStrip = new System.Windows.Forms.MenuStrip();
            this.IndicatorMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.EnvelopesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BollingerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DonchianMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FractalChaosBandsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HighLowBandsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.KeltnerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MAEMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PrimeNumberBandsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SEBMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.STARCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MovingAveragesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VIDYAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VWMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WMAMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WWSMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MoneyFlowOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ADMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CMFMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ChaikinOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EOMMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EFIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.KVOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MarketFacilitationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MoneyFlowIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.NVIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OBVMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PVIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PriceVolumeTrendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TradeVolumeIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TwiggsMoneyFlowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VolumeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VolumeOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VROCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WADMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WVADMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PriceOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AroonOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AwesomeOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BOPMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CCIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.COGMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CFOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CMOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CoppockCurveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DPOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ElderRayIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ElderThermometerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FCOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.IMIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MomentumOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MACDMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MACDCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PPOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PerformanceIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PGOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PNOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.QStickMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RainbowOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ROCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RSIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SMIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StochasticOscMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SmoothedStochasticMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TSIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UOSMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WilliamsPRMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StatisticsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CorrrelationCoeffMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.KurtosisMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MedianPriceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SkewnessMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StDeviationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StErrorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TypicalPriceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WeightedCloseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TrendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ASIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ADXMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AroonMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GAPOMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.IchimokuCloudMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LinearRegMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PSARMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RandomWalkIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RAVIMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.STCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.STCSMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SQNTrendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SupertrendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SwingIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TRIXMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VHFMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VolatilityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ATRMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ChaikinVolatilityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EhlerFisherTransMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HighMinusLowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HistoricalVolatilityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MassIndexMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ZValueMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OtherMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenInterestMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SearchButton = new System.Windows.Forms.Button();
            this.ChartTypeMenuStrip = new System.Windows.Forms.MenuStrip();
            this.ChartTypeMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.CandleTypeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BarTypeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LineTypeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MountainTypeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ColorMenuStrip = new System.Windows.Forms.MenuStrip();
            this.ColorMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.TurquoiseHexagonItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MagmaItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AurorasItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BrushedMetalItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RedCarbonItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PaperItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CyberSpaceItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WallItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DarkItem = new System.Windows.Forms.ToolStripMenuItem();
            this.WhiteItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TurquoiseItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AcidGreenItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RedItem = new System.Windows.Forms.ToolStripMenuItem();
            this.YellowItem = new System.Windows.Forms.ToolStripMenuItem();
            this.BlueItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SilverItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EmeraldItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PurpleItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolMenuStrip = new System.Windows.Forms.MenuStrip();
            this.ToolMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.ArrowMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CrossLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CycleLinesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DateRangeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ElliotWaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.EllipseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FiboArcMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FiboExtensionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FiboFanMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FiboRetracementsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FiboTimeZonesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FlatTopBottomMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FreehandAnnoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HeadAndShouldersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HorizontalLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.HorizontalRayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.LinearRegressionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ParallelChannelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PitchforkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PlainTextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PriceRangeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RectangleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.SineWaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TextBoxMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TrendLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.TriangleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.VerticalLineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.XABCDPatternMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainPanel.SuspendLayout();
            this.IndicatorMenuStrip.SuspendLayout();
            this.ChartTypeMenuStrip.SuspendLayout();
            this.ColorMenuStrip.SuspendLayout();
            this.ToolMenuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // TimeRangeBar
            //
            this.TimeRangeBar.BackColor = System.Drawing.Color.MidnightBlue;
            this.TimeRangeBar.Location = new System.Drawing.Point(34, 2);
            this.TimeRangeBar.Margin = new System.Windows.Forms.Padding(0);
            this.TimeRangeBar.Name = "TimeRangeBar";
            this.TimeRangeBar.Size = new System.Drawing.Size(465, 30);
            this.TimeRangeBar.TabIndex = 1;
            this.TimeRangeBar.Visible = false;
            //
            // mainPanel
            //
            this.mainPanel.AutoSize = true;
            this.mainPanel.Controls.Add(this.TimeRangeButton);
            this.mainPanel.Controls.Add(this.IndicatorMenuStrip);
            this.mainPanel.Controls.Add(this.SearchButton);
            this.mainPanel.Controls.Add(this.ChartTypeMenuStrip);
            this.mainPanel.Controls.Add(this.ColorMenuStrip);
            this.mainPanel.Controls.Add(this.ToolMenuStrip);
            this.mainPanel.Controls.Add(this.TimeRangeBar);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Margin = new System.Windows.Forms.Padding(0);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(1200, 700);
            this.mainPanel.TabIndex = 2;
            //
            // TimeRangeButton
            //
            this.TimeRangeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TimeRangeButton.Location = new System.Drawing.Point(2, 2);
            this.TimeRangeButton.Margin = new System.Windows.Forms.Padding(0);
            this.TimeRangeButton.Name = "TimeRangeButton";
            this.TimeRangeButton.Size = new System.Drawing.Size(30, 30);
            this.TimeRangeButton.TabIndex = 12;
            this.TimeRangeButton.TrueText = "date";
            this.TimeRangeButton.UseVisualStyleBackColor = true;
            this.TimeRangeButton.Click += new System.EventHandler(this.TimeRangeButtonClick);
            //
            // IndicatorMenuStrip
            //
            this.IndicatorMenuStrip.AutoSize = false;
            this.IndicatorMenuStrip.BackColor = System.Drawing.Color.Transparent;
            this.IndicatorMenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.IndicatorMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.IndicatorMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.IndicatorMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.IndicatorMenu});
            this.IndicatorMenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.IndicatorMenuStrip.Location = new System.Drawing.Point(2, 34);
            this.IndicatorMenuStrip.Name = "IndicatorMenuStrip";
            this.IndicatorMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this.IndicatorMenuStrip.Size = new System.Drawing.Size(30, 30);
            this.IndicatorMenuStrip.TabIndex = PackedItemWidth;
            //
            // IndicatorMenu
            //
            this.IndicatorMenu.AutoSize = false;
            this.IndicatorMenu.BackColor = System.Drawing.Color.Transparent;
            this.IndicatorMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.IndicatorMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.IndicatorMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EnvelopesMenuItem,
            this.MovingAveragesMenuItem,
            this.MoneyFlowOscMenuItem,
            this.PriceOscMenuItem,
            this.StatisticsMenuItem,
            this.TrendMenuItem,
            this.VolatilityMenuItem,
            this.OtherMenuItem});
            this.IndicatorMenu.ForeColor = System.Drawing.Color.Black;
            this.IndicatorMenu.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.IndicatorMenu.Name = "IndicatorMenu";
            this.IndicatorMenu.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.IndicatorMenu.Padding = new System.Windows.Forms.Padding(0);
            this.IndicatorMenu.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.IndicatorMenu.Size = new System.Drawing.Size(30, 30);
            //
            // EnvelopesMenuItem
            //
            this.EnvelopesMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.BollingerMenuItem,
            this.DonchianMenuItem,
            this.FractalChaosBandsMenuItem,
            this.HighLowBandsMenuItem,
            this.KeltnerMenuItem,
            this.MAEMenuItem,
            this.PrimeNumberBandsMenuItem,
            this.SEBMenuItem,
            this.STARCMenuItem});
            this.EnvelopesMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EnvelopesMenuItem.Image")));
            this.EnvelopesMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.EnvelopesMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EnvelopesMenuItem.Name = "EnvelopesMenuItem";
            this.EnvelopesMenuItem.Size = new System.Drawing.Size(205, 22);
            this.EnvelopesMenuItem.Text = "Envelopes";
            //
            // BollingerMenuItem
            //
            this.BollingerMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("BollingerMenuItem.Image")));
            this.BollingerMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BollingerMenuItem.Name = "BollingerMenuItem";
            this.BollingerMenuItem.Size = new System.Drawing.Size(217, 22);
            this.BollingerMenuItem.Text = "Bollinger Bands";
            this.BollingerMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // DonchianMenuItem
            //
            this.DonchianMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("DonchianMenuItem.Image")));
            this.DonchianMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DonchianMenuItem.Name = "DonchianMenuItem";
            this.DonchianMenuItem.Size = new System.Drawing.Size(217, 22);
            this.DonchianMenuItem.Text = "Donchian Channel";
            this.DonchianMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // FractalChaosBandsMenuItem
            //
            this.FractalChaosBandsMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FractalChaosBandsMenuItem.Image")));
            this.FractalChaosBandsMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.FractalChaosBandsMenuItem.Name = "FractalChaosBandsMenuItem";
            this.FractalChaosBandsMenuItem.Size = new System.Drawing.Size(217, 22);
            this.FractalChaosBandsMenuItem.Text = "Fractal Chaos Bands";
            this.FractalChaosBandsMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // HighLowBandsMenuItem
            //
            this.HighLowBandsMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HighLowBandsMenuItem.Image")));
            this.HighLowBandsMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HighLowBandsMenuItem.Name = "HighLowBandsMenuItem";
            this.HighLowBandsMenuItem.Size = new System.Drawing.Size(217, 22);
            this.HighLowBandsMenuItem.Text = "High-Low Bands";
            this.HighLowBandsMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // KeltnerMenuItem
            //
            this.KeltnerMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("KeltnerMenuItem.Image")));
            this.KeltnerMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.KeltnerMenuItem.Name = "KeltnerMenuItem";
            this.KeltnerMenuItem.Size = new System.Drawing.Size(217, 22);
            this.KeltnerMenuItem.Text = "Keltner Channel";
            this.KeltnerMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MAEMenuItem
            //
            this.MAEMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MAEMenuItem.Image")));
            this.MAEMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MAEMenuItem.Name = "MAEMenuItem";
            this.MAEMenuItem.Size = new System.Drawing.Size(217, 22);
            this.MAEMenuItem.Text = "Moving Avg Envelope";
            this.MAEMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PrimeNumberBandsMenuItem
            //
            this.PrimeNumberBandsMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PrimeNumberBandsMenuItem.Image")));
            this.PrimeNumberBandsMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PrimeNumberBandsMenuItem.Name = "PrimeNumberBandsMenuItem";
            this.PrimeNumberBandsMenuItem.Size = new System.Drawing.Size(217, 22);
            this.PrimeNumberBandsMenuItem.Text = "Prime Number Bands";
            this.PrimeNumberBandsMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SEBMenuItem
            //
            this.SEBMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SEBMenuItem.Image")));
            this.SEBMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SEBMenuItem.Name = "SEBMenuItem";
            this.SEBMenuItem.Size = new System.Drawing.Size(217, 22);
            this.SEBMenuItem.Text = "Standard Error Bands";
            this.SEBMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // STARCMenuItem
            //
            this.STARCMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("STARCMenuItem.Image")));
            this.STARCMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.STARCMenuItem.Name = "STARCMenuItem";
            this.STARCMenuItem.Size = new System.Drawing.Size(217, 22);
            this.STARCMenuItem.Text = "STARC Bands"; 
            this.STARCMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MovingAveragesMenuItem
            //
            this.MovingAveragesMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.EMAMenuItem,
            this.SMAMenuItem,
            this.TMAMenuItem,
            this.TSMAMenuItem,
            this.VIDYAMenuItem,
            this.VMAMenuItem,
            this.VWMAMenuItem,
            this.WMAMenuItem,
            this.WWSMenuItem});
            this.MovingAveragesMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MovingAveragesMenuItem.Image")));
            this.MovingAveragesMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.MovingAveragesMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MovingAveragesMenuItem.Name = "MovingAveragesMenuItem";
            this.MovingAveragesMenuItem.Size = new System.Drawing.Size(205, 22);
            this.MovingAveragesMenuItem.Text = "Moving Averages";
            //
            // EMAMenuItem
            //
            this.EMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EMAMenuItem.Image")));
            this.EMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EMAMenuItem.Name = "EMAMenuItem";
            this.EMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.EMAMenuItem.Text = "Exponential Moving Avg";
            this.EMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SMAMenuItem
            //
            this.SMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SMAMenuItem.Image")));
            this.SMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SMAMenuItem.Name = "SMAMenuItem";
            this.SMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.SMAMenuItem.Text = "Simple Moving Average"; 
            this.SMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TMAMenuItem
            //
            this.TMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TMAMenuItem.Image")));
            this.TMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TMAMenuItem.Name = "TMAMenuItem";
            this.TMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.TMAMenuItem.Text = "Triangular Moving Avg";
            this.TMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TSMAMenuItem
            //
            this.TSMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TSMAMenuItem.Image")));
            this.TSMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TSMAMenuItem.Name = "TSMAMenuItem";
            this.TSMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.TSMAMenuItem.Text = "Triple Smoothed MA";
            this.TSMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VIDYAMenuItem
            //
            this.VIDYAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VIDYAMenuItem.Image")));
            this.VIDYAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VIDYAMenuItem.Name = "VIDYAMenuItem";
            this.VIDYAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.VIDYAMenuItem.Text = "VIDYA";
            this.VIDYAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VMAMenuItem
            //
            this.VMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VMAMenuItem.Image")));
            this.VMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VMAMenuItem.Name = "VMAMenuItem";
            this.VMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.VMAMenuItem.Text = "Variable MA";
            this.VMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VWMAMenuItem
            //
            this.VWMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VWMAMenuItem.Image")));
            this.VWMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VWMAMenuItem.Name = "VWMAMenuItem";
            this.VWMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.VWMAMenuItem.Text = "Volume Weighted MA";
            this.VWMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WMAMenuItem
            //
            this.WMAMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WMAMenuItem.Image")));
            this.WMAMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WMAMenuItem.Name = "WMAMenuItem";
            this.WMAMenuItem.Size = new System.Drawing.Size(225, 22);
            this.WMAMenuItem.Text = "Weighted Moving Average";
            this.WMAMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WWSMenuItem
            //
            this.WWSMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WWSMenuItem.Image")));
            this.WWSMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WWSMenuItem.Name = "WWSMenuItem";
            this.WWSMenuItem.Size = new System.Drawing.Size(225, 22);
            this.WWSMenuItem.Text = "W.Wilder's Smoothing";
            this.WWSMenuItem.ToolTipText = "Wilders's Smoothing";
            this.WWSMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MoneyFlowOscMenuItem
            //
            this.MoneyFlowOscMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ADMenuItem,
            this.CMFMenuItem,
            this.ChaikinOscMenuItem,
            this.EOMMenuItem,
            this.EFIMenuItem,
            this.KVOMenuItem,
            this.MarketFacilitationMenuItem,
            this.MoneyFlowIndexMenuItem,
            this.NVIMenuItem,
            this.OBVMenuItem,
            this.PVIMenuItem,
            this.PriceVolumeTrendMenuItem,
            this.TradeVolumeIndexMenuItem,
            this.TwiggsMoneyFlowMenuItem,
            this.VolumeMenuItem,
            this.VolumeOscMenuItem,
            this.VROCMenuItem,
            this.WADMenuItem,
            this.WVADMenuItem});
            this.MoneyFlowOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MoneyFlowOscMenuItem.Image")));
            this.MoneyFlowOscMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.MoneyFlowOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MoneyFlowOscMenuItem.Name = "MoneyFlowOscMenuItem";
            this.MoneyFlowOscMenuItem.Size = new System.Drawing.Size(205, 22);
            this.MoneyFlowOscMenuItem.Text = "Money Flow Oscillators";
            //
            // ADMenuItem
            //
            this.ADMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ADMenuItem.Image")));
            this.ADMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ADMenuItem.Name = "ADMenuItem";
            this.ADMenuItem.Size = new System.Drawing.Size(216, 22);
            this.ADMenuItem.Text = "Accumulation/Distribution";
            this.ADMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // CMFMenuItem
            //
            this.CMFMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CMFMenuItem.Image")));
            this.CMFMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CMFMenuItem.Name = "CMFMenuItem";
            this.CMFMenuItem.Size = new System.Drawing.Size(216, 22);
            this.CMFMenuItem.Text = "Chaikin Money Flow";
            this.CMFMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ChaikinOscMenuItem
            //
            this.ChaikinOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ChaikinOscMenuItem.Image")));
            this.ChaikinOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ChaikinOscMenuItem.Name = "ChaikinOscMenuItem";
            this.ChaikinOscMenuItem.Size = new System.Drawing.Size(216, 22);
            this.ChaikinOscMenuItem.Text = "Chaikin Oscillator";
            this.ChaikinOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // EOMMenuItem
            //
            this.EOMMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EOMMenuItem.Image")));
            this.EOMMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EOMMenuItem.Name = "EOMMenuItem";
            this.EOMMenuItem.Size = new System.Drawing.Size(216, 22);
            this.EOMMenuItem.Text = "Ease of Movement";
            this.EOMMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // EFIMenuItem
            //
            this.EFIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EFIMenuItem.Image")));
            this.EFIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EFIMenuItem.Name = "EFIMenuItem";
            this.EFIMenuItem.Size = new System.Drawing.Size(216, 22);
            this.EFIMenuItem.Text = "Elder's FI";
            this.EFIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // KVOMenuItem
            //
            this.KVOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("KVOMenuItem.Image")));
            this.KVOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.KVOMenuItem.Name = "KVOMenuItem";
            this.KVOMenuItem.Size = new System.Drawing.Size(216, 22);
            this.KVOMenuItem.Text = "Klinger Volume Oscillator";
            this.KVOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MarketFacilitationMenuItem
            //
            this.MarketFacilitationMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MarketFacilitationMenuItem.Image")));
            this.MarketFacilitationMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MarketFacilitationMenuItem.Name = "MarketFacilitationMenuItem";
            this.MarketFacilitationMenuItem.Size = new System.Drawing.Size(216, 22);
            this.MarketFacilitationMenuItem.Text = "Market Facilitation";
            this.MarketFacilitationMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MoneyFlowIndexMenuItem
            //
            this.MoneyFlowIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MoneyFlowIndexMenuItem.Image")));
            this.MoneyFlowIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MoneyFlowIndexMenuItem.Name = "MoneyFlowIndexMenuItem";
            this.MoneyFlowIndexMenuItem.Size = new System.Drawing.Size(216, 22);
            this.MoneyFlowIndexMenuItem.Text = "Money Flow Index";
            this.MoneyFlowIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // NVIMenuItem
            //
            this.NVIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("NVIMenuItem.Image")));
            this.NVIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.NVIMenuItem.Name = "NVIMenuItem";
            this.NVIMenuItem.Size = new System.Drawing.Size(216, 22);
            this.NVIMenuItem.Text = "Negative Volume Index";
            this.NVIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // OBVMenuItem
            //
            this.OBVMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("OBVMenuItem.Image")));
            this.OBVMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.OBVMenuItem.Name = "OBVMenuItem";
            this.OBVMenuItem.Size = new System.Drawing.Size(216, 22);
            this.OBVMenuItem.Text = "On-Balance Volume";
            this.OBVMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PVIMenuItem
            //
            this.PVIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PVIMenuItem.Image")));
            this.PVIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PVIMenuItem.Name = "PVIMenuItem";
            this.PVIMenuItem.Size = new System.Drawing.Size(216, 22);
            this.PVIMenuItem.Text = "Positive Volume Index";
            this.PVIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PriceVolumeTrendMenuItem
            //
            this.PriceVolumeTrendMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PriceVolumeTrendMenuItem.Image")));
            this.PriceVolumeTrendMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PriceVolumeTrendMenuItem.Name = "PriceVolumeTrendMenuItem";
            this.PriceVolumeTrendMenuItem.Size = new System.Drawing.Size(216, 22);
            this.PriceVolumeTrendMenuItem.Text = "Price Volume Trend";
            this.PriceVolumeTrendMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TradeVolumeIndexMenuItem
            //
            this.TradeVolumeIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TradeVolumeIndexMenuItem.Image")));
            this.TradeVolumeIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TradeVolumeIndexMenuItem.Name = "TradeVolumeIndexMenuItem";
            this.TradeVolumeIndexMenuItem.Size = new System.Drawing.Size(216, 22);
            this.TradeVolumeIndexMenuItem.Text = "Trade Volume Index";
            this.TradeVolumeIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TwiggsMoneyFlowMenuItem
            //
            this.TwiggsMoneyFlowMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TwiggsMoneyFlowMenuItem.Image")));
            this.TwiggsMoneyFlowMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TwiggsMoneyFlowMenuItem.Name = "TwiggsMoneyFlowMenuItem";
            this.TwiggsMoneyFlowMenuItem.Size = new System.Drawing.Size(216, 22);
            this.TwiggsMoneyFlowMenuItem.Text = "Twiggs Money Flow"; 
            this.TwiggsMoneyFlowMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VolumeMenuItem
            //
            this.VolumeMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VolumeMenuItem.Image")));
            this.VolumeMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VolumeMenuItem.Name = "VolumeMenuItem";
            this.VolumeMenuItem.Size = new System.Drawing.Size(216, 22);
            this.VolumeMenuItem.Text = "Volume"; 
            this.VolumeMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VolumeOscMenuItem
            //
            this.VolumeOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VolumeOscMenuItem.Image")));
            this.VolumeOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VolumeOscMenuItem.Name = "VolumeOscMenuItem";
            this.VolumeOscMenuItem.Size = new System.Drawing.Size(216, 22);
            this.VolumeOscMenuItem.Text = "Volume Oscillator";
            this.VolumeOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VROCMenuItem
            //
            this.VROCMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VROCMenuItem.Image")));
            this.VROCMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VROCMenuItem.Name = "VROCMenuItem";
            this.VROCMenuItem.Size = new System.Drawing.Size(216, 22);
            this.VROCMenuItem.Text = "Volume R.O.C.";
            this.VROCMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WADMenuItem
            //
            this.WADMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WADMenuItem.Image")));
            this.WADMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WADMenuItem.Name = "WADMenuItem";
            this.WADMenuItem.Size = new System.Drawing.Size(216, 22);
            this.WADMenuItem.Text = "Williams's A/D";
            this.WADMenuItem.ToolTipText = "Williams's A/D";
            this.WADMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WVADMenuItem
            //
            this.WVADMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WVADMenuItem.Image")));
            this.WVADMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WVADMenuItem.Name = "WVADMenuItem";
            this.WVADMenuItem.Size = new System.Drawing.Size(216, 22);
            this.WVADMenuItem.Text = "Williams's V.A/D";
            this.WVADMenuItem.ToolTipText = "Williams's V.A/D";
            this.WVADMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PriceOscMenuItem
            //
            this.PriceOscMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AroonOscMenuItem,
            this.AwesomeOscMenuItem,
            this.BOPMenuItem,
            this.CCIMenuItem,
            this.COGMenuItem,
            this.CFOMenuItem,
            this.CMOMenuItem,
            this.CoppockCurveMenuItem,
            this.DPOMenuItem,
            this.ElderRayIndexMenuItem,
            this.ElderThermometerMenuItem,
            this.FCOMenuItem,
            this.IMIMenuItem,
            this.MomentumOscMenuItem,
            this.MACDMenuItem,
            this.MACDCMenuItem,
            this.PPOMenuItem,
            this.PerformanceIndexMenuItem,
            this.PGOMenuItem,
            this.PNOMenuItem,
            this.QStickMenuItem,
            this.RainbowOscMenuItem,
            this.ROCMenuItem,
            this.RSIMenuItem,
            this.SMIMenuItem,
            this.StochasticOscMenuItem,
            this.SmoothedStochasticMenuItem,
            this.TSIMenuItem,
            this.UOMenuItem,
            this.UOSMenuItem,
            this.WilliamsPRMenuItem});
            this.PriceOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PriceOscMenuItem.Image")));
            this.PriceOscMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.PriceOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PriceOscMenuItem.Name = "PriceOscMenuItem";
            this.PriceOscMenuItem.Size = new System.Drawing.Size(205, 22);
            this.PriceOscMenuItem.Text = "Price Oscillators";
            //
            // AroonOscMenuItem
            //
            this.AroonOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("AroonOscMenuItem.Image")));
            this.AroonOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AroonOscMenuItem.Name = "AroonOscMenuItem";
            this.AroonOscMenuItem.Size = new System.Drawing.Size(235, 22);
            this.AroonOscMenuItem.Text = "Aroon Oscillator";
            this.AroonOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // AwesomeOscMenuItem
            //
            this.AwesomeOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("AwesomeOscMenuItem.Image")));
            this.AwesomeOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AwesomeOscMenuItem.Name = "AwesomeOscMenuItem";
            this.AwesomeOscMenuItem.Size = new System.Drawing.Size(235, 22);
            this.AwesomeOscMenuItem.Text = "Awesome Oscillator";
            this.AwesomeOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // BOPMenuItem
            //
            this.BOPMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("BOPMenuItem.Image")));
            this.BOPMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BOPMenuItem.Name = "BOPMenuItem";
            this.BOPMenuItem.Size = new System.Drawing.Size(235, 22);
            this.BOPMenuItem.Text = "Balance of Power";
            this.BOPMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // CCIMenuItem
            //
            this.CCIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CCIMenuItem.Image")));
            this.CCIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CCIMenuItem.Name = "CCIMenuItem";
            this.CCIMenuItem.Size = new System.Drawing.Size(235, 22);
            this.CCIMenuItem.Text = "Commodity Channel";
            this.CCIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // COGMenuItem
            //
            this.COGMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("COGMenuItem.Image")));
            this.COGMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.COGMenuItem.Name = "COGMenuItem";
            this.COGMenuItem.Size = new System.Drawing.Size(235, 22);
            this.COGMenuItem.Text = "CenterOfGravityOsc";
            this.COGMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // CFOMenuItem
            //
            this.CFOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CFOMenuItem.Image")));
            this.CFOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CFOMenuItem.Name = "CFOMenuItem";
            this.CFOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.CFOMenuItem.Text = "Chande Forecast Osc";
            this.CFOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // CMOMenuItem
            //
            this.CMOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CMOMenuItem.Image")));
            this.CMOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CMOMenuItem.Name = "CMOMenuItem";
            this.CMOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.CMOMenuItem.Text = "Chande Momentum Osc";
            this.CMOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // CoppockCurveMenuItem
            //
            this.CoppockCurveMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CoppockCurveMenuItem.Image")));
            this.CoppockCurveMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CoppockCurveMenuItem.Name = "CoppockCurveMenuItem";
            this.CoppockCurveMenuItem.Size = new System.Drawing.Size(235, 22);
            this.CoppockCurveMenuItem.Text = "Coppock Curve";
            this.CoppockCurveMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // DPOMenuItem
            //
            this.DPOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("DPOMenuItem.Image")));
            this.DPOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DPOMenuItem.Name = "DPOMenuItem";
            this.DPOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.DPOMenuItem.Text = "Detrended Price Osc";
            this.DPOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ElderRayIndexMenuItem
            //
            this.ElderRayIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ElderRayIndexMenuItem.Image")));
            this.ElderRayIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ElderRayIndexMenuItem.Name = "ElderRayIndexMenuItem";
            this.ElderRayIndexMenuItem.Size = new System.Drawing.Size(235, 22);
            this.ElderRayIndexMenuItem.Text = "Elder's Ray Index";
            this.ElderRayIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ElderThermometerMenuItem
            //
            this.ElderThermometerMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ElderThermometerMenuItem.Image")));
            this.ElderThermometerMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ElderThermometerMenuItem.Name = "ElderThermometerMenuItem";
            this.ElderThermometerMenuItem.Size = new System.Drawing.Size(235, 22);
            this.ElderThermometerMenuItem.Text = "Elder's Thermometer";
            this.ElderThermometerMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // FCOMenuItem
            //
            this.FCOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FCOMenuItem.Image")));
            this.FCOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.FCOMenuItem.Name = "FCOMenuItem";
            this.FCOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.FCOMenuItem.Text = "Fisher's Transform"; 
            this.FCOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // IMIMenuItem
            //
            this.IMIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("IMIMenuItem.Image")));
            this.IMIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.IMIMenuItem.Name = "IMIMenuItem";
            this.IMIMenuItem.Size = new System.Drawing.Size(235, 22);
            this.IMIMenuItem.Text = "Intraday Momentum";
            this.IMIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MomentumOscMenuItem
            //
            this.MomentumOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MomentumOscMenuItem.Image")));
            this.MomentumOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MomentumOscMenuItem.Name = "MomentumOscMenuItem";
            this.MomentumOscMenuItem.Size = new System.Drawing.Size(235, 22);
            this.MomentumOscMenuItem.Text = "Momentum Oscillator";
            this.MomentumOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MACDMenuItem
            //
            this.MACDMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MACDMenuItem.Image")));
            this.MACDMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MACDMenuItem.Name = "MACDMenuItem";
            this.MACDMenuItem.Size = new System.Drawing.Size(235, 22);
            this.MACDMenuItem.Text = "MACD";
            this.MACDMenuItem.ToolTipText = "Moving Average Convergence Divergence";
            this.MACDMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MACDCMenuItem
            //
            this.MACDCMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MACDCMenuItem.Image")));
            this.MACDCMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MACDCMenuItem.Name = "MACDCMenuItem";
            this.MACDCMenuItem.Size = new System.Drawing.Size(235, 22);
            this.MACDCMenuItem.Text = "MACD Cumulative";
            this.MACDCMenuItem.ToolTipText = "Moving Average Convergence Divergence Cumulative";
            this.MACDCMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PPOMenuItem
            //
            this.PPOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PPOMenuItem.Image")));
            this.PPOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PPOMenuItem.Name = "PPOMenuItem";
            this.PPOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.PPOMenuItem.Text = "Percentage Price Osc";
            this.PPOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PerformanceIndexMenuItem
            //
            this.PerformanceIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PerformanceIndexMenuItem.Image")));
            this.PerformanceIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PerformanceIndexMenuItem.Name = "PerformanceIndexMenuItem";
            this.PerformanceIndexMenuItem.Size = new System.Drawing.Size(235, 22);
            this.PerformanceIndexMenuItem.Text = "Performance Index";
            this.PerformanceIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PGOMenuItem
            //
            this.PGOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PGOMenuItem.Image")));
            this.PGOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PGOMenuItem.Name = "PGOMenuItem";
            this.PGOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.PGOMenuItem.Text = "Pretty Good Oscillator";
            this.PGOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PNOMenuItem
            //
            this.PNOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PNOMenuItem.Image")));
            this.PNOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PNOMenuItem.Name = "PNOMenuItem";
            this.PNOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.PNOMenuItem.Text = "Pretty Poor Oscillator"; 
            this.PNOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // QStickMenuItem
            //
            this.QStickMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("QStickMenuItem.Image")));
            this.QStickMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.QStickMenuItem.Name = "QStickMenuItem";
            this.QStickMenuItem.Size = new System.Drawing.Size(235, 22);
            this.QStickMenuItem.Text = "Q-Sticks";
            this.QStickMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // RainbowOscMenuItem
            //
            this.RainbowOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("RainbowOscMenuItem.Image")));
            this.RainbowOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RainbowOscMenuItem.Name = "RainbowOscMenuItem";
            this.RainbowOscMenuItem.Size = new System.Drawing.Size(235, 22);
            this.RainbowOscMenuItem.Text = "Rainbow Oscillator";
            this.RainbowOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ROCMenuItem
            //
            this.ROCMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ROCMenuItem.Image")));
            this.ROCMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ROCMenuItem.Name = "ROCMenuItem";
            this.ROCMenuItem.Size = new System.Drawing.Size(235, 22);
            this.ROCMenuItem.Text = "Rate of Change";
            this.ROCMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // RSIMenuItem
            //
            this.RSIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("RSIMenuItem.Image")));
            this.RSIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RSIMenuItem.Name = "RSIMenuItem";
            this.RSIMenuItem.Size = new System.Drawing.Size(235, 22);
            this.RSIMenuItem.Text = "Rel. Strength Index";
            this.RSIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SMIMenuItem
            //
            this.SMIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SMIMenuItem.Image")));
            this.SMIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SMIMenuItem.Name = "SMIMenuItem";
            this.SMIMenuItem.Size = new System.Drawing.Size(235, 22);
            this.SMIMenuItem.Text = "Stoch. Momentum Index";
            this.SMIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // StochasticOscMenuItem
            //
            this.StochasticOscMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("StochasticOscMenuItem.Image")));
            this.StochasticOscMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.StochasticOscMenuItem.Name = "StochasticOscMenuItem";
            this.StochasticOscMenuItem.Size = new System.Drawing.Size(235, 22);
            this.StochasticOscMenuItem.Text = "Stochastic Oscillator";
            this.StochasticOscMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SmoothedStochasticMenuItem
            //
            this.SmoothedStochasticMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SmoothedStochasticMenuItem.Image")));
            this.SmoothedStochasticMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SmoothedStochasticMenuItem.Name = "SmoothedStochasticMenuItem";
            this.SmoothedStochasticMenuItem.Size = new System.Drawing.Size(235, 22);
            this.SmoothedStochasticMenuItem.Text = "Smoothed Stochastic";
            this.SmoothedStochasticMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TSIMenuItem
            //
            this.TSIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TSIMenuItem.Image")));
            this.TSIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TSIMenuItem.Name = "TSIMenuItem";
            this.TSIMenuItem.Size = new System.Drawing.Size(235, 22);
            this.TSIMenuItem.Text = "True Strength Index";
            this.TSIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // UOMenuItem
            //
            this.UOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("UOMenuItem.Image")));
            this.UOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.UOMenuItem.Name = "UOMenuItem";
            this.UOMenuItem.Size = new System.Drawing.Size(235, 22);
            this.UOMenuItem.Text = "Ultimate Oscillator";
            this.UOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // UOSMenuItem
            //
            this.UOSMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("UOSMenuItem.Image")));
            this.UOSMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.UOSMenuItem.Name = "UOSMenuItem";
            this.UOSMenuItem.Size = new System.Drawing.Size(235, 22);
            this.UOSMenuItem.Text = "Universal Oscillator";
            this.UOSMenuItem.ToolTipText = "Universal Oscillator";
            this.UOSMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WilliamsPRMenuItem
            //
            this.WilliamsPRMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WilliamsPRMenuItem.Image")));
            this.WilliamsPRMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WilliamsPRMenuItem.Name = "WilliamsPRMenuItem"; 
            this.WilliamsPRMenuItem.Size = new System.Drawing.Size(235, 22);
            this.WilliamsPRMenuItem.Text = "William's Percent R";
            this.WilliamsPRMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // StatisticsMenuItem
            //
            this.StatisticsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CorrrelationCoeffMenuItem,
            this.KurtosisMenuItem,
            this.MedianPriceMenuItem,
            this.SkewnessMenuItem,
            this.StDeviationMenuItem,
            this.StErrorMenuItem,
            this.TypicalPriceMenuItem,
            this.WeightedCloseMenuItem});
            this.StatisticsMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("StatisticsMenuItem.Image")));
            this.StatisticsMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.StatisticsMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.StatisticsMenuItem.Name = "StatisticsMenuItem";
            this.StatisticsMenuItem.Size = new System.Drawing.Size(205, 22);
            this.StatisticsMenuItem.Text = "Statistics";
            //
            // CorrrelationCoeffMenuItem
            //
            this.CorrrelationCoeffMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CorrrelationCoeffMenuItem.Image")));
            this.CorrrelationCoeffMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CorrrelationCoeffMenuItem.Name = "CorrrelationCoeffMenuItem";
            this.CorrrelationCoeffMenuItem.Size = new System.Drawing.Size(194, 22);
            this.CorrrelationCoeffMenuItem.Text = "Correlation Coefficient";
            this.CorrrelationCoeffMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // KurtosisMenuItem
            //
            this.KurtosisMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("KurtosisMenuItem.Image")));
            this.KurtosisMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.KurtosisMenuItem.Name = "KurtosisMenuItem";
            this.KurtosisMenuItem.Size = new System.Drawing.Size(194, 22);
            this.KurtosisMenuItem.Text = "Kurtosis";
            this.KurtosisMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MedianPriceMenuItem
            //
            this.MedianPriceMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MedianPriceMenuItem.Image")));
            this.MedianPriceMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MedianPriceMenuItem.Name = "MedianPriceMenuItem";
            this.MedianPriceMenuItem.Size = new System.Drawing.Size(194, 22);
            this.MedianPriceMenuItem.Text = "Median Price"; 
            this.MedianPriceMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SkewnessMenuItem
            //
            this.SkewnessMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SkewnessMenuItem.Image")));
            this.SkewnessMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SkewnessMenuItem.Name = "SkewnessMenuItem";
            this.SkewnessMenuItem.Size = new System.Drawing.Size(194, 22);
            this.SkewnessMenuItem.Text = "Skewness";
            this.SkewnessMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // StDeviationMenuItem
            //
            this.StDeviationMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("StDeviationMenuItem.Image")));
            this.StDeviationMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.StDeviationMenuItem.Name = "StDeviationMenuItem";
            this.StDeviationMenuItem.Size = new System.Drawing.Size(194, 22);
            this.StDeviationMenuItem.Text = "Standard Deviation";
            this.StDeviationMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // StErrorMenuItem
            //
            this.StErrorMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("StErrorMenuItem.Image")));
            this.StErrorMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.StErrorMenuItem.Name = "StErrorMenuItem";
            this.StErrorMenuItem.Size = new System.Drawing.Size(194, 22);
            this.StErrorMenuItem.Text = "Standard Error";
            this.StErrorMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TypicalPriceMenuItem
            //
            this.TypicalPriceMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TypicalPriceMenuItem.Image")));
            this.TypicalPriceMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TypicalPriceMenuItem.Name = "TypicalPriceMenuItem";
            this.TypicalPriceMenuItem.Size = new System.Drawing.Size(194, 22);
            this.TypicalPriceMenuItem.Text = "Typical Price"; 
            this.TypicalPriceMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // WeightedCloseMenuItem
            //
            this.WeightedCloseMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("WeightedCloseMenuItem.Image")));
            this.WeightedCloseMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WeightedCloseMenuItem.Name = "WeightedCloseMenuItem";
            this.WeightedCloseMenuItem.Size = new System.Drawing.Size(194, 22);
            this.WeightedCloseMenuItem.Text = "Weighted Close";
            this.WeightedCloseMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TrendMenuItem
            //
            this.TrendMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ASIMenuItem,
            this.ADXMenuItem,
            this.AroonMenuItem,
            this.GAPOMenuItem,
            this.IchimokuCloudMenuItem,
            this.LinearRegMenuItem,
            this.PSARMenuItem,
            this.RandomWalkIndexMenuItem,
            this.RAVIMenuItem,
            this.STCMenuItem,
            this.STCSMenuItem,
            this.SQNTrendMenuItem,
            this.SupertrendMenuItem,
            this.SwingIndexMenuItem,
            this.TRIXMenuItem,
            this.VHFMenuItem});
            this.TrendMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TrendMenuItem.Image")));
            this.TrendMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.TrendMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TrendMenuItem.Name = "TrendMenuItem";
            this.TrendMenuItem.Size = new System.Drawing.Size(205, 22);
            this.TrendMenuItem.Text = "Trend";
            //
            // ASIMenuItem
            //
            this.ASIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ASIMenuItem.Image")));
            this.ASIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ASIMenuItem.Name = "ASIMenuItem";
            this.ASIMenuItem.Size = new System.Drawing.Size(223, 22);
            this.ASIMenuItem.Text = "Accumulation Swing Ind";
            this.ASIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ADXMenuItem
            //
            this.ADXMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ADXMenuItem.Image")));
            this.ADXMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ADXMenuItem.Name = "ADXMenuItem";
            this.ADXMenuItem.Size = new System.Drawing.Size(223, 22);
            this.ADXMenuItem.Text = "Avg Directional Move";
            this.ADXMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // AroonMenuItem
            //
            this.AroonMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("AroonMenuItem.Image")));
            this.AroonMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AroonMenuItem.Name = "AroonMenuItem";
            this.AroonMenuItem.Size = new System.Drawing.Size(223, 22);
            this.AroonMenuItem.Text = "Aroon";
            this.AroonMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // GAPOMenuItem
            //
            this.GAPOMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("GAPOMenuItem.Image")));
            this.GAPOMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.GAPOMenuItem.Name = "GAPOMenuItem";
            this.GAPOMenuItem.Size = new System.Drawing.Size(223, 22);
            this.GAPOMenuItem.Text = "Gopalakrishnan Range";
            this.GAPOMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // IchimokuCloudMenuItem
            //
            this.IchimokuCloudMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("IchimokuCloudMenuItem.Image")));
            this.IchimokuCloudMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.IchimokuCloudMenuItem.Name = "IchimokuCloudMenuItem";
            this.IchimokuCloudMenuItem.Size = new System.Drawing.Size(223, 22);
            this.IchimokuCloudMenuItem.Text = "Ichimoku Cloud";
            this.IchimokuCloudMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // LinearRegMenuItem
            //
            this.LinearRegMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("LinearRegMenuItem.Image")));
            this.LinearRegMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.LinearRegMenuItem.Name = "LinearRegMenuItem";
            this.LinearRegMenuItem.Size = new System.Drawing.Size(223, 22);
            this.LinearRegMenuItem.Text = "Linear Regression";
            this.LinearRegMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // PSARMenuItem
            //
            this.PSARMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PSARMenuItem.Image")));
            this.PSARMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PSARMenuItem.Name = "PSARMenuItem";
            this.PSARMenuItem.Size = new System.Drawing.Size(223, 22);
            this.PSARMenuItem.Text = "Parabolic SAR";
            this.PSARMenuItem.ToolTipText = "Parabolic SAR";
            this.PSARMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // RandomWalkIndexMenuItem
            //
            this.RandomWalkIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("RandomWalkIndexMenuItem.Image")));
            this.RandomWalkIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RandomWalkIndexMenuItem.Name = "RandomWalkIndexMenuItem";
            this.RandomWalkIndexMenuItem.Size = new System.Drawing.Size(223, 22);
            this.RandomWalkIndexMenuItem.Text = "Random Walk Index";
            this.RandomWalkIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // RAVIMenuItem
            //
            this.RAVIMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("RAVIMenuItem.Image")));
            this.RAVIMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RAVIMenuItem.Name = "RAVIMenuItem";
            this.RAVIMenuItem.Size = new System.Drawing.Size(223, 22);
            this.RAVIMenuItem.Text = "Rel. Art. Vol. Index";
            this.RAVIMenuItem.ToolTipText = "Rel. Art. Vol. Index";
            this.RAVIMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // STCMenuItem
            //
            this.STCMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("STCMenuItem.Image")));
            this.STCMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None; 
            this.STCMenuItem.Name = "STCMenuItem";
            this.STCMenuItem.Size = new System.Drawing.Size(223, 22);
            this.STCMenuItem.Text = "Schaff Trend Cycle";
            this.STCMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // STCSMenuItem
            //
            this.STCSMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("STCSMenuItem.Image")));
            this.STCSMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.STCSMenuItem.Name = "STCSMenuItem";
            this.STCSMenuItem.Size = new System.Drawing.Size(223, 22);
            this.STCSMenuItem.Text = "Schaff Trend Cycle S";
            this.STCSMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SQNTrendMenuItem
            //
            this.SQNTrendMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SQNTrendMenuItem.Image")));
            this.SQNTrendMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SQNTrendMenuItem.Name = "SQNTrendMenuItem";
            this.SQNTrendMenuItem.Size = new System.Drawing.Size(223, 22);
            this.SQNTrendMenuItem.Text = "Sys.Qual.Num Trend"; 
            this.SQNTrendMenuItem.ToolTipText = "System QualNumber Trend";
            this.SQNTrendMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SupertrendMenuItem
            //
            this.SupertrendMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SupertrendMenuItem.Image")));
            this.SupertrendMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SupertrendMenuItem.Name = "SupertrendMenuItem";
            this.SupertrendMenuItem.Size = new System.Drawing.Size(223, 22);
            this.SupertrendMenuItem.Text = "Supertrend (Multi)";
            this.SupertrendMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SwingIndexMenuItem
            //
            this.SwingIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SwingIndexMenuItem.Image")));
            this.SwingIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SwingIndexMenuItem.Name = "SwingIndexMenuItem";
            this.SwingIndexMenuItem.Size = new System.Drawing.Size(223, 22);
            this.SwingIndexMenuItem.Text = "Swing Index";
            this.SwingIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // TRIXMenuItem
            //
            this.TRIXMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TRIXMenuItem.Image")));
            this.TRIXMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TRIXMenuItem.Name = "TRIXMenuItem";
            this.TRIXMenuItem.Size = new System.Drawing.Size(223, 22);
            this.TRIXMenuItem.Text = "Trix"; 
            this.TRIXMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VHFMenuItem
            //
            this.VHFMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VHFMenuItem.Image")));
            this.VHFMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VHFMenuItem.Name = "VHFMenuItem";
            this.VHFMenuItem.Size = new System.Drawing.Size(223, 22);
            this.VHFMenuItem.Text = "Vertical Hor. Filter"; 
            this.VHFMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // VolatilityMenuItem
            //
            this.VolatilityMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ATRMenuItem,
            this.ChaikinVolatilityMenuItem,
            this.EhlerFisherTransMenuItem,
            this.HighMinusLowMenuItem,
            this.HistoricalVolatilityMenuItem,
            this.MassIndexMenuItem,
            this.ZValueMenuItem});
            this.VolatilityMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VolatilityMenuItem.Image")));
            this.VolatilityMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.VolatilityMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.VolatilityMenuItem.Name = "VolatilityMenuItem";
            this.VolatilityMenuItem.Size = new System.Drawing.Size(205, 22);
            this.VolatilityMenuItem.Text = "Volatility";
            //
            // ATRMenuItem
            //
            this.ATRMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ATRMenuItem.Image")));
            this.ATRMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ATRMenuItem.Name = "ATRMenuItem";
            this.ATRMenuItem.Size = new System.Drawing.Size(203, 22);
            this.ATRMenuItem.Text = "ATR"; 
            this.ATRMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ChaikinVolatilityMenuItem
            //
            this.ChaikinVolatilityMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ChaikinVolatilityMenuItem.Image")));
            this.ChaikinVolatilityMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ChaikinVolatilityMenuItem.Name = "ChaikinVolatilityMenuItem";
            this.ChaikinVolatilityMenuItem.Size = new System.Drawing.Size(203, 22);
            this.ChaikinVolatilityMenuItem.Text = "Chaikin Volatility";
            this.ChaikinVolatilityMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // EhlerFisherTransMenuItem
            //
            this.EhlerFisherTransMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EhlerFisherTransMenuItem.Image")));
            this.EhlerFisherTransMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EhlerFisherTransMenuItem.Name = "EhlerFisherTransMenuItem";
            this.EhlerFisherTransMenuItem.Size = new System.Drawing.Size(203, 22);
            this.EhlerFisherTransMenuItem.Text = "Ehlers Fisher Trans";
            this.EhlerFisherTransMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // HighMinusLowMenuItem
            //
            this.HighMinusLowMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HighMinusLowMenuItem.Image")));
            this.HighMinusLowMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HighMinusLowMenuItem.Name = "HighMinusLowMenuItem";
            this.HighMinusLowMenuItem.Size = new System.Drawing.Size(203, 22);
            this.HighMinusLowMenuItem.Text = "High Minus Low";
            this.HighMinusLowMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // HistoricalVolatilityMenuItem
            //
            this.HistoricalVolatilityMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HistoricalVolatilityMenuItem.Image")));
            this.HistoricalVolatilityMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.HistoricalVolatilityMenuItem.Name = "HistoricalVolatilityMenuItem";
            this.HistoricalVolatilityMenuItem.Size = new System.Drawing.Size(203, 22);
            this.HistoricalVolatilityMenuItem.Text = "Historical Volatility";
            this.HistoricalVolatilityMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // MassIndexMenuItem
            //
            this.MassIndexMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("MassIndexMenuItem.Image")));
            this.MassIndexMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MassIndexMenuItem.Name = "MassIndexMenuItem";
            this.MassIndexMenuItem.Size = new System.Drawing.Size(203, 22);
            this.MassIndexMenuItem.Text = "Mass Index";
            this.MassIndexMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // ZValueMenuItem
            //
            this.ZValueMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ZValueMenuItem.Image")));
            this.ZValueMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.ZValueMenuItem.Name = "ZValueMenuItem";
            this.ZValueMenuItem.Size = new System.Drawing.Size(203, 22);
            this.ZValueMenuItem.Text = "Z-Value"; 
            this.ZValueMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // OtherMenuItem
            //
            this.OtherMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpenInterestMenuItem});
            this.OtherMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("OtherMenuItem.Image")));
            this.OtherMenuItem.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.OtherMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.OtherMenuItem.Name = "OtherMenuItem";
            this.OtherMenuItem.Size = new System.Drawing.Size(205, 22);
            this.OtherMenuItem.Text = "Other";
            //
            // OpenInterestMenuItem
            //
            this.OpenInterestMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("OpenInterestMenuItem.Image")));
            this.OpenInterestMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.OpenInterestMenuItem.Name = "OpenInterestMenuItem";
            this.OpenInterestMenuItem.Size = new System.Drawing.Size(145, 22);
            this.OpenInterestMenuItem.Text = "Open Interest"; 
            this.OpenInterestMenuItem.Click += new System.EventHandler(this.AddIndicatorByName);
            //
            // SearchButton
            //
            this.SearchButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SearchButton.Font = new System.Drawing.Font("Arial Unicode MS", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SearchButton.Location = new System.Drawing.Point(2, 2);
            this.SearchButton.Margin = new System.Windows.Forms.Padding(0);
            this.SearchButton.Name = "SearchButton";
            this.SearchButton.Size = new System.Drawing.Size(30, 30);
            this.SearchButton.TabIndex = 10;
            this.SearchButton.Text = "search";
            this.SearchButton.UseVisualStyleBackColor = true;
            this.SearchButton.Visible = false;
            this.SearchButton.Click += new System.EventHandler(this.SearchButtonClick);
            //
            // ChartTypeMenuStrip
            //
            this.ChartTypeMenuStrip.AutoSize = false;
            this.ChartTypeMenuStrip.BackColor = System.Drawing.Color.Transparent;
            this.ChartTypeMenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ChartTypeMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ChartTypeMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ChartTypeMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ChartTypeMenu});
            this.ChartTypeMenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ChartTypeMenuStrip.Location = new System.Drawing.Point(2, 98);
            this.ChartTypeMenuStrip.Name = "ChartTypeMenuStrip";
            this.ChartTypeMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this.ChartTypeMenuStrip.Size = new System.Drawing.Size(30, 30);
            this.ChartTypeMenuStrip.TabIndex = 9;
            //
            // ChartTypeMenu
            //
            this.ChartTypeMenu.AutoSize = false;
            this.ChartTypeMenu.BackColor = System.Drawing.Color.Transparent;
            this.ChartTypeMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ChartTypeMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.ChartTypeMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.CandleTypeMenuItem,
            this.BarTypeMenuItem,
            this.LineTypeMenuItem,
            this.MountainTypeMenuItem});
            this.ChartTypeMenu.ForeColor = System.Drawing.Color.Black;
            this.ChartTypeMenu.Name = "ChartTypeMenu";
            this.ChartTypeMenu.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.ChartTypeMenu.Padding = new System.Windows.Forms.Padding(0);
            this.ChartTypeMenu.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ChartTypeMenu.Size = new System.Drawing.Size(30, 30);
            //
            // CandleTypeMenuItem
            //
            this.CandleTypeMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CandleTypeMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CandleTypeMenuItem.Name = "CandleTypeMenuItem";
            this.CandleTypeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.CandleTypeMenuItem.Size = new System.Drawing.Size(126, 22);
            this.CandleTypeMenuItem.Text = "Candlesticks";
            this.CandleTypeMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.CandleTypeMenuItem.Click += new System.EventHandler(this.ChartTypes_ItemClick);
            //
            // BarTypeMenuItem
            //
            this.BarTypeMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BarTypeMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BarTypeMenuItem.Name = "BarTypeMenuItem";
            this.BarTypeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.BarTypeMenuItem.Size = new System.Drawing.Size(126, 22);
            this.BarTypeMenuItem.Text = "Bar OHLC";
            this.BarTypeMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.BarTypeMenuItem.Click += new System.EventHandler(this.ChartTypes_ItemClick);
            //
            // LineTypeMenuItem
            //
            this.LineTypeMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.LineTypeMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.LineTypeMenuItem.Name = "LineTypeMenuItem";
            this.LineTypeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.LineTypeMenuItem.Size = new System.Drawing.Size(126, 22);
            this.LineTypeMenuItem.Text = "Filled line";
            this.LineTypeMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.LineTypeMenuItem.Click += new System.EventHandler(this.ChartTypes_ItemClick);
            //
            // MountainTypeMenuItem
            //
            this.MountainTypeMenuItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.MountainTypeMenuItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MountainTypeMenuItem.Name = "MountainTypeMenuItem";
            this.MountainTypeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.MountainTypeMenuItem.Size = new System.Drawing.Size(126, 22);
            this.MountainTypeMenuItem.Text = "Mountain";
            this.MountainTypeMenuItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.MountainTypeMenuItem.Click += new System.EventHandler(this.ChartTypes_ItemClick);
            //
            // ColorMenuStrip
            //
            this.ColorMenuStrip.AutoSize = false;
            this.ColorMenuStrip.BackColor = System.Drawing.Color.Transparent;
            this.ColorMenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ColorMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ColorMenuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ColorMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ColorMenu});
            this.ColorMenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ColorMenuStrip.Location = new System.Drawing.Point(2, 130);
            this.ColorMenuStrip.Name = "ColorMenuStrip";
            this.ColorMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this.ColorMenuStrip.Size = new System.Drawing.Size(30, 30);
            this.ColorMenuStrip.TabIndex = 4;
            //
            // ColorMenu
            //
            this.ColorMenu.AutoSize = false;
            this.ColorMenu.BackColor = System.Drawing.Color.Transparent;
            this.ColorMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ColorMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.ColorMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.TurquoiseHexagonItem,
            this.MagmaItem,
            this.AurorasItem,
            this.BrushedMetalItem,
            this.RedCarbonItem,
            this.PaperItem,
            this.CyberSpaceItem,
            this.WallItem,
            this.DarkItem,
            this.WhiteItem,
            this.TurquoiseItem,
            this.AcidGreenItem,
            this.RedItem,
            this.YellowItem,
            this.BlueItem,
            this.SilverItem,
            this.EmeraldItem,
            this.PurpleItem});
            this.ColorMenu.ForeColor = System.Drawing.Color.Black;
            this.ColorMenu.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ColorMenu.Name = "ColorMenu";
            this.ColorMenu.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.ColorMenu.Padding = new System.Windows.Forms.Padding(0);
            this.ColorMenu.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ColorMenu.Size = new System.Drawing.Size(30, 30);
            //
            // TurquoiseHexagonItem
            //
            this.TurquoiseHexagonItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.TurquoiseHexagonItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.TurquoiseHexagonItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TurquoiseHexagonItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TurquoiseHexagonItem.Name = "TurquoiseHexagonItem";
            this.TurquoiseHexagonItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TurquoiseHexagonItem.Size = new System.Drawing.Size(174, 22);
            this.TurquoiseHexagonItem.Text = "Turquoise hexagon";
            this.TurquoiseHexagonItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.TurquoiseHexagonItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // MagmaItem
            //
            this.MagmaItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.MagmaItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.MagmaItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.MagmaItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.MagmaItem.Name = "MagmaItem";
            this.MagmaItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.MagmaItem.Size = new System.Drawing.Size(174, 22);
            this.MagmaItem.Text = "Magma";
            this.MagmaItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.MagmaItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // AurorasItem
            //
            this.AurorasItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.AurorasItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.AurorasItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.AurorasItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AurorasItem.Name = "AurorasItem";
            this.AurorasItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.AurorasItem.Size = new System.Drawing.Size(174, 22);
            this.AurorasItem.Text = "Auroras";
            this.AurorasItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.AurorasItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // BrushedMetalItem
            //
            this.BrushedMetalItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.BrushedMetalItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BrushedMetalItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.BrushedMetalItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BrushedMetalItem.Name = "BrushedMetalItem";
            this.BrushedMetalItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.BrushedMetalItem.Size = new System.Drawing.Size(174, 22);
            this.BrushedMetalItem.Text = "Brushed Metal";
            this.BrushedMetalItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.BrushedMetalItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // RedCarbonItem
            //
            this.RedCarbonItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.RedCarbonItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.RedCarbonItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.RedCarbonItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RedCarbonItem.Name = "RedCarbonItem";
            this.RedCarbonItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RedCarbonItem.Size = new System.Drawing.Size(174, 22);
            this.RedCarbonItem.Text = "Red carbon";
            this.RedCarbonItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.RedCarbonItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // PaperItem
            //
            this.PaperItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.PaperItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PaperItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.PaperItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PaperItem.Name = "PaperItem";
            this.PaperItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.PaperItem.Size = new System.Drawing.Size(174, 22);
            this.PaperItem.Text = "Paper";
            this.PaperItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.PaperItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // CyberSpaceItem
            //
            this.CyberSpaceItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.CyberSpaceItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.CyberSpaceItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.CyberSpaceItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.CyberSpaceItem.Name = "CyberSpaceItem";
            this.CyberSpaceItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.CyberSpaceItem.Size = new System.Drawing.Size(174, 22);
            this.CyberSpaceItem.Text = "CyberSpace";
            this.CyberSpaceItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.CyberSpaceItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // WallItem
            //
            this.WallItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.WallItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.WallItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.WallItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WallItem.Name = "WallItem";
            this.WallItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.WallItem.Size = new System.Drawing.Size(174, 22);
            this.WallItem.Text = "Wall";
            this.WallItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.WallItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // DarkItem
            //
            this.DarkItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.DarkItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.DarkItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.DarkItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.DarkItem.Name = "DarkItem";
            this.DarkItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.DarkItem.Size = new System.Drawing.Size(174, 22);
            this.DarkItem.Text = "Dark";
            this.DarkItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.DarkItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // WhiteItem
            //
            this.WhiteItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.WhiteItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.WhiteItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.WhiteItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.WhiteItem.Name = "WhiteItem";
            this.WhiteItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.WhiteItem.Size = new System.Drawing.Size(174, 22);
            this.WhiteItem.Text = "White";
            this.WhiteItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.WhiteItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // TurquoiseItem
            //
            this.TurquoiseItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.TurquoiseItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.TurquoiseItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.TurquoiseItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.TurquoiseItem.Name = "TurquoiseItem";
            this.TurquoiseItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TurquoiseItem.Size = new System.Drawing.Size(174, 22);
            this.TurquoiseItem.Text = "Turquoise";
            this.TurquoiseItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.TurquoiseItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // AcidGreenItem
            //
            this.AcidGreenItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.AcidGreenItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.AcidGreenItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.AcidGreenItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.AcidGreenItem.Name = "AcidGreenItem";
            this.AcidGreenItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.AcidGreenItem.Size = new System.Drawing.Size(174, 22);
            this.AcidGreenItem.Text = "Acid green";
            this.AcidGreenItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.AcidGreenItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // RedItem
            //
            this.RedItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.RedItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.RedItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.RedItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.RedItem.Name = "RedItem";
            this.RedItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RedItem.Size = new System.Drawing.Size(174, 22);
            this.RedItem.Text = "Red";
            this.RedItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.RedItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // YellowItem
            //
            this.YellowItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.YellowItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.YellowItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.YellowItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.YellowItem.Name = "YellowItem";
            this.YellowItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.YellowItem.Size = new System.Drawing.Size(174, 22);
            this.YellowItem.Text = "Deep yellow";
            this.YellowItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.YellowItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // BlueItem
            //
            this.BlueItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.BlueItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BlueItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.BlueItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.BlueItem.Name = "BlueItem";
            this.BlueItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.BlueItem.Size = new System.Drawing.Size(174, 22);
            this.BlueItem.Text = "Blue";
            this.BlueItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.BlueItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // SilverItem
            //
            this.SilverItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.SilverItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.SilverItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.SilverItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.SilverItem.Name = "SilverItem";
            this.SilverItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.SilverItem.Size = new System.Drawing.Size(174, 22);
            this.SilverItem.Text = "Silver";
            this.SilverItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.SilverItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // EmeraldItem
            //
            this.EmeraldItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.EmeraldItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.EmeraldItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.EmeraldItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.EmeraldItem.Name = "EmeraldItem";
            this.EmeraldItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.EmeraldItem.Size = new System.Drawing.Size(174, 22);
            this.EmeraldItem.Text = "Emerald";
            this.EmeraldItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.EmeraldItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // PurpleItem
            //
            this.PurpleItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.PurpleItem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.PurpleItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.PurpleItem.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.PurpleItem.Name = "PurpleItem";
            this.PurpleItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.PurpleItem.Size = new System.Drawing.Size(174, 22);
            this.PurpleItem.Text = "Purple";
            this.PurpleItem.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.PurpleItem.Click += new System.EventHandler(this.ColorMenu_ItemClick);
            //
            // ToolMenuStrip
            //
            this.ToolMenuStrip.AutoSize = false;
            this.ToolMenuStrip.BackColor = System.Drawing.Color.Transparent;
            this.ToolMenuStrip.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ToolMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.ToolMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolMenu});
            this.ToolMenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ToolMenuStrip.Location = new System.Drawing.Point(2, 66);
            this.ToolMenuStrip.Name = "ToolMenuStrip";
            this.ToolMenuStrip.Padding = new System.Windows.Forms.Padding(0);
            this.ToolMenuStrip.Size = new System.Drawing.Size(30, 30);
            this.ToolMenuStrip.TabIndex = 3;
            //
            // ToolMenu
            //
            this.ToolMenu.AutoSize = false;
            this.ToolMenu.BackColor = System.Drawing.Color.Transparent;
            this.ToolMenu.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ToolMenu.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.ToolMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ArrowMenuItem,
            this.CrossLineMenuItem,
            this.CycleLinesMenuItem,
            this.DateRangeMenuItem,
            this.ElliotWaveMenuItem,
            this.EllipseMenuItem,
            this.FiboArcMenuItem,
            this.FiboExtensionMenuItem,
            this.FiboFanMenuItem,
            this.FiboRetracementsMenuItem,
            this.FiboTimeZonesMenuItem,
            this.FlatTopBottomMenuItem,
            this.FreehandAnnoMenuItem,
            this.HeadAndShouldersMenuItem,
            this.HorizontalLineMenuItem,
            this.HorizontalRayMenuItem,
            this.LinearRegressionMenuItem,
            this.ParallelChannelMenuItem,
            this.PitchforkMenuItem,
            this.PlainTextMenuItem,
            this.PriceRangeMenuItem,
            this.RectangleMenuItem,
            this.SineWaveMenuItem,
            this.TextBoxMenuItem,
            this.TrendLineMenuItem,
            this.TriangleMenuItem,
            this.VerticalLineMenuItem,
            this.XABCDPatternMenuItem});
            this.ToolMenu.ForeColor = System.Drawing.Color.Black;
            this.ToolMenu.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ToolMenu.Name = "ToolMenu";
            this.ToolMenu.Overflow = System.Windows.Forms.ToolStripItemOverflow.AsNeeded;
            this.ToolMenu.Padding = new System.Windows.Forms.Padding(0);
            this.ToolMenu.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ToolMenu.Size = new System.Drawing.Size(30, 30);
            //
            // ArrowMenuItem
            //
            this.ArrowMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ArrowMenuItem.Image")));
            this.ArrowMenuItem.Name = "ArrowMenuItem";
            this.ArrowMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ArrowMenuItem.Size = new System.Drawing.Size(200, 22);
            this.ArrowMenuItem.Text = "Arrow";
            this.ArrowMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // CrossLineMenuItem
            //
            this.CrossLineMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CrossLineMenuItem.Image")));
            this.CrossLineMenuItem.Name = "CrossLineMenuItem";
            this.CrossLineMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.CrossLineMenuItem.Size = new System.Drawing.Size(200, 22);
            this.CrossLineMenuItem.Text = "Cross line";
            this.CrossLineMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // CycleLinesMenuItem
            //
            this.CycleLinesMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("CycleLinesMenuItem.Image")));
            this.CycleLinesMenuItem.Name = "CycleLinesMenuItem";
            this.CycleLinesMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.CycleLinesMenuItem.Size = new System.Drawing.Size(200, 22);
            this.CycleLinesMenuItem.Text = "Cycle lines";
            this.CycleLinesMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // DateRangeMenuItem
            //
            this.DateRangeMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("DateRangeMenuItem.Image")));
            this.DateRangeMenuItem.Name = "DateRangeMenuItem";
            this.DateRangeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.DateRangeMenuItem.Size = new System.Drawing.Size(200, 22);
            this.DateRangeMenuItem.Text = "Date range";
            this.DateRangeMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // ElliotWaveMenuItem
            //
            this.ElliotWaveMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ElliotWaveMenuItem.Image")));
            this.ElliotWaveMenuItem.Name = "ElliotWaveMenuItem";
            this.ElliotWaveMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ElliotWaveMenuItem.Size = new System.Drawing.Size(200, 22);
            this.ElliotWaveMenuItem.Text = "Elliott wave";
            this.ElliotWaveMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // EllipseMenuItem
            //
            this.EllipseMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("EllipseMenuItem.Image")));
            this.EllipseMenuItem.Name = "EllipseMenuItem";
            this.EllipseMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.EllipseMenuItem.Size = new System.Drawing.Size(200, 22);
            this.EllipseMenuItem.Text = "Ellipse";
            this.EllipseMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FiboArcMenuItem
            //
            this.FiboArcMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.FiboArcMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FiboArcMenuItem.Image")));
            this.FiboArcMenuItem.Name = "FiboArcMenuItem";
            this.FiboArcMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FiboArcMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FiboArcMenuItem.Text = "Fibonacci arc";
            this.FiboArcMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FiboExtensionMenuItem
            //
            this.FiboExtensionMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FiboExtensionMenuItem.Image")));
            this.FiboExtensionMenuItem.Name = "FiboExtensionMenuItem";
            this.FiboExtensionMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FiboExtensionMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FiboExtensionMenuItem.Text = "Fibonacci extension";
            this.FiboExtensionMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FiboFanMenuItem
            //
            this.FiboFanMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.FiboFanMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FiboFanMenuItem.Image")));
            this.FiboFanMenuItem.Name = "FiboFanMenuItem";
            this.FiboFanMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FiboFanMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FiboFanMenuItem.Text = "Fibonacci fan";
            this.FiboFanMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FiboRetracementsMenuItem
            //
            this.FiboRetracementsMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.FiboRetracementsMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FiboRetracementsMenuItem.Image")));
            this.FiboRetracementsMenuItem.Name = "FiboRetracementsMenuItem"; 
            this.FiboRetracementsMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FiboRetracementsMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FiboRetracementsMenuItem.Text = "Fibonacci retracement";
            this.FiboRetracementsMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FiboTimeZonesMenuItem
            //
            this.FiboTimeZonesMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FiboTimeZonesMenuItem.Image")));
            this.FiboTimeZonesMenuItem.Name = "FiboTimeZonesMenuItem";
            this.FiboTimeZonesMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FiboTimeZonesMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FiboTimeZonesMenuItem.Text = "Fibonacci time zones";
            this.FiboTimeZonesMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FlatTopBottomMenuItem
            //
            this.FlatTopBottomMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FlatTopBottomMenuItem.Image")));
            this.FlatTopBottomMenuItem.Name = "FlatTopBottomMenuItem";
            this.FlatTopBottomMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FlatTopBottomMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FlatTopBottomMenuItem.Text = "Flat top bottom";
            this.FlatTopBottomMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // FreehandAnnoMenuItem
            //
            this.FreehandAnnoMenuItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.FreehandAnnoMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("FreehandAnnoMenuItem.Image")));
            this.FreehandAnnoMenuItem.Name = "FreehandAnnoMenuItem";
            this.FreehandAnnoMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.FreehandAnnoMenuItem.Size = new System.Drawing.Size(200, 22);
            this.FreehandAnnoMenuItem.Text = "Freehand annotation";
            this.FreehandAnnoMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // HeadAndShouldersMenuItem
            //
            this.HeadAndShouldersMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HeadAndShouldersMenuItem.Image")));
            this.HeadAndShouldersMenuItem.Name = "HeadAndShouldersMenuItem";
            this.HeadAndShouldersMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.HeadAndShouldersMenuItem.Size = new System.Drawing.Size(200, 22);
            this.HeadAndShouldersMenuItem.Text = "Head and shoulders";
            this.HeadAndShouldersMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // HorizontalLineMenuItem
            //
            this.HorizontalLineMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HorizontalLineMenuItem.Image")));
            this.HorizontalLineMenuItem.Name = "HorizontalLineMenuItem";
            this.HorizontalLineMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.HorizontalLineMenuItem.Size = new System.Drawing.Size(200, 22);
            this.HorizontalLineMenuItem.Text = "Horizontal line";
            this.HorizontalLineMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // HorizontalRayMenuItem
            //
            this.HorizontalRayMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("HorizontalRayMenuItem.Image")));
            this.HorizontalRayMenuItem.Name = "HorizontalRayMenuItem";
            this.HorizontalRayMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.HorizontalRayMenuItem.Size = new System.Drawing.Size(200, 22);
            this.HorizontalRayMenuItem.Text = "Horizontal ray";
            this.HorizontalRayMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // LinearRegressionMenuItem
            //
            this.LinearRegressionMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("LinearRegressionMenuItem.Image")));
            this.LinearRegressionMenuItem.Name = "LinearRegressionMenuItem";
            this.LinearRegressionMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.LinearRegressionMenuItem.Size = new System.Drawing.Size(200, 22);
            this.LinearRegressionMenuItem.Text = "Linear regression channel";
            this.LinearRegressionMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // ParallelChannelMenuItem
            //
            this.ParallelChannelMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("ParallelChannelMenuItem.Image")));
            this.ParallelChannelMenuItem.Name = "ParallelChannelMenuItem";
            this.ParallelChannelMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ParallelChannelMenuItem.Size = new System.Drawing.Size(200, 22);
            this.ParallelChannelMenuItem.Text = "Parallel channel";
            this.ParallelChannelMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // PitchforkMenuItem
            //
            this.PitchforkMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PitchforkMenuItem.Image")));
            this.PitchforkMenuItem.Name = "PitchforkMenuItem";
            this.PitchforkMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.PitchforkMenuItem.Size = new System.Drawing.Size(200, 22);
            this.PitchforkMenuItem.Text = "Pitchfork";
            this.PitchforkMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // PlainTextMenuItem
            //
            this.PlainTextMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PlainTextMenuItem.Image")));
            this.PlainTextMenuItem.Name = "PlainTextMenuItem";
            this.PlainTextMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.PlainTextMenuItem.Size = new System.Drawing.Size(200, 22);
            this.PlainTextMenuItem.Text = "Plain text";
            this.PlainTextMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // PriceRangeMenuItem
            //
            this.PriceRangeMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("PriceRangeMenuItem.Image")));
            this.PriceRangeMenuItem.Name = "PriceRangeMenuItem";
            this.PriceRangeMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.PriceRangeMenuItem.Size = new System.Drawing.Size(200, 22);
            this.PriceRangeMenuItem.Text = "Price range";
            this.PriceRangeMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // RectangleMenuItem
            //
            this.RectangleMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("RectangleMenuItem.Image")));
            this.RectangleMenuItem.Name = "RectangleMenuItem";
            this.RectangleMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.RectangleMenuItem.Size = new System.Drawing.Size(200, 22);
            this.RectangleMenuItem.Text = "Rectangle";
            this.RectangleMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // SineWaveMenuItem
            //
            this.SineWaveMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("SineWaveMenuItem.Image")));
            this.SineWaveMenuItem.Name = "SineWaveMenuItem";
            this.SineWaveMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.SineWaveMenuItem.Size = new System.Drawing.Size(200, 22);
            this.SineWaveMenuItem.Text = "Sine wave";
            this.SineWaveMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // TextBoxMenuItem
            //
            this.TextBoxMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TextBoxMenuItem.Image")));
            this.TextBoxMenuItem.Name = "TextBoxMenuItem";
            this.TextBoxMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TextBoxMenuItem.Size = new System.Drawing.Size(200, 22);
            this.TextBoxMenuItem.Text = "Text box";
            this.TextBoxMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // TrendLineMenuItem
            //
            this.TrendLineMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TrendLineMenuItem.Image")));
            this.TrendLineMenuItem.Name = "TrendLineMenuItem";
            this.TrendLineMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TrendLineMenuItem.Size = new System.Drawing.Size(200, 22);
            this.TrendLineMenuItem.Text = "Trend line";
            this.TrendLineMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // TriangleMenuItem
            //
            this.TriangleMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("TriangleMenuItem.Image")));
            this.TriangleMenuItem.Name = "TriangleMenuItem";
            this.TriangleMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.TriangleMenuItem.Size = new System.Drawing.Size(200, 22);
            this.TriangleMenuItem.Text = "Triangle";
            this.TriangleMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // VerticalLineMenuItem
            //
            this.VerticalLineMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("VerticalLineMenuItem.Image")));
            this.VerticalLineMenuItem.Name = "VerticalLineMenuItem";
            this.VerticalLineMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.VerticalLineMenuItem.Size = new System.Drawing.Size(200, 22);
            this.VerticalLineMenuItem.Text = "Vertical line";
            this.VerticalLineMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // XABCDPatternMenuItem
            //
            this.XABCDPatternMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("XABCDPatternMenuItem.Image")));
            this.XABCDPatternMenuItem.Name = "XABCDPatternMenuItem";
            this.XABCDPatternMenuItem.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.XABCDPatternMenuItem.Size = new System.Drawing.Size(200, 22);
            this.XABCDPatternMenuItem.Text = "XABCD pattern";
            this.XABCDPatternMenuItem.Click += new System.EventHandler(this.CreateDrawingTool);
            //
            // TradingChart
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "TradingChart";
            this.Size = new System.Drawing.Size(1200, 700);
            this.mainPanel.ResumeLayout(false);
            this.IndicatorMenuStrip.ResumeLayout(false);
            this.IndicatorMenuStrip.PerformLayout();
            this.ChartTypeMenuStrip.ResumeLayout(false);
            this.ChartTypeMenuStrip.PerformLayout();
            this.ColorMenuStrip.ResumeLayout(false);
            this.ColorMenuStrip.PerformLayout();
            this.ToolMenuStrip.ResumeLayout(false);
            this.ToolMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        } 
    }
}
