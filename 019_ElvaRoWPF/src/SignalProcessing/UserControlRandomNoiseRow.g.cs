using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace ElvaRo.WPF.SignalProcessing
{
	/// <summary>
	/// UserControlRandomNoiseRow
	/// </summary>
	internal class UserControlRandomNoiseRow : UserControl, IComponentConnector
	{
		internal delegate void RemoveRequestedHandler(object sender);

		private RemoveRequestedHandler removeRequested;

		internal RandomNoiseComponent noise;

		internal CheckBox checkBoxEnabled;

		internal TextBoxEx textBoxExAmplitude;

		internal TextBoxEx textBoxExOffset;

		internal Button buttonRemove;

		private bool contentLoaded;

		internal event RemoveRequestedHandler RemoveRequested
		{
			add
			{
				RemoveRequestedHandler handler = removeRequested;
				RemoveRequestedHandler handler2;
				do
				{
					handler2 = handler;
					RemoveRequestedHandler value2 = (RemoveRequestedHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref removeRequested, value2, handler2);
				}
				while ((object)handler != handler2);
			}
			remove
			{
				RemoveRequestedHandler handler = removeRequested;
				RemoveRequestedHandler handler2;
				do
				{
					handler2 = handler;
					RemoveRequestedHandler value2 = (RemoveRequestedHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange(ref removeRequested, value2, handler2);
				}
				while ((object)handler != handler2);
			}
		}

		public UserControlRandomNoiseRow()
		{
			noise = new RandomNoiseComponent();
			InitializeComponent();
			checkBoxEnabled.Checked += OnEnabledChanged;
			checkBoxEnabled.Unchecked += OnEnabledChanged;
			textBoxExAmplitude.qmfks += OnAmplitudeChanged;
			textBoxExOffset.qmfks += OnOffsetChanged;
		}

		public RandomNoiseComponent Noise
		{
			get
			{
				return noise;
			}
			set
			{
				checkBoxEnabled.Checked -= OnEnabledChanged;
				checkBoxEnabled.Unchecked -= OnEnabledChanged;
				textBoxExAmplitude.qmfks -= OnAmplitudeChanged;
				textBoxExOffset.qmfks -= OnOffsetChanged;
				checkBoxEnabled.IsChecked = value.m_bEnabled;
				textBoxExAmplitude.Text = value.m_dAmplitude.ToString();
				textBoxExOffset.Text = value.m_dOffset.ToString();
				checkBoxEnabled.Checked += OnEnabledChanged;
				checkBoxEnabled.Unchecked += OnEnabledChanged;
				textBoxExAmplitude.qmfks += OnAmplitudeChanged;
				textBoxExOffset.qmfks += OnOffsetChanged;
				noise = value;
			}
		}

		private void OnEnabledChanged(object sender, RoutedEventArgs e)
		{
			noise.Enabled = checkBoxEnabled.IsChecked.Value;
		}

		private void OnAmplitudeChanged(string text)
		{
			double dAmplitude;
			if (TryParseDouble(textBoxExAmplitude.Text, out dAmplitude))
			{
				noise.Amplitude = dAmplitude;
			}
		}

		private void OnOffsetChanged(string text)
		{
			double dOffset;
			if (TryParseDouble(textBoxExOffset.Text, out dOffset))
			{
				noise.Offset = dOffset;
			}
		}

		private bool TryParseDouble(string text, out double result)
		{
			result = double.NaN;
			try
			{
				text = text.Replace(',', '.');
				result = double.Parse(text, CultureInfo.InvariantCulture);
			}
			catch
			{
				return false;
			}
			return true;
		}

		private void OnRemoveClick(object sender, RoutedEventArgs e)
		{
			if (removeRequested != null)
			{
				removeRequested(this);
			}
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (contentLoaded)
			{
				return;
			}
			contentLoaded = true;
			Uri resourceLocator = new Uri(rrtza.idezd(30815), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				checkBoxEnabled = (CheckBox)target;
				break;
			case 2:
				textBoxExAmplitude = (TextBoxEx)target;
				break;
			case 3:
				textBoxExOffset = (TextBoxEx)target;
				break;
			case 4:
				buttonRemove = (Button)target;
				buttonRemove.Click += OnRemoveClick;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
