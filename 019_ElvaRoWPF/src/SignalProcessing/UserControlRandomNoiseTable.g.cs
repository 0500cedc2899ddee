using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
namespace ElvaRo.WPF.SignalProcessing
{
	/// <summary>
	/// UserControlRandomNoiseTable
	/// </summary>
	internal class UserControlRandomNoiseTable : UserControl, IComponentConnector
	{
		public static readonly DependencyProperty NoisesProperty = DependencyProperty.Register(rrtza.idezd(31676), typeof(ObservableCollection<RandomNoiseComponent>), typeof(UserControlRandomNoiseTable), new PropertyMetadata(OnNoisesChanged));
		internal Button buttonAdd;

		internal StackPanel stackPanelRows;

		private bool contentLoaded;

		public UserControlRandomNoiseTable()
		{
			InitializeComponent();
		}

		/// <summary>
		/// RandomNoises
		/// </summary>
		public ObservableCollection<RandomNoiseComponent> Noises
		{
			get
			{
				return GetValue(NoisesProperty) as ObservableCollection<RandomNoiseComponent>;
			}
			set
			{
				SetValue(NoisesProperty, value);
			}
		}

		private static void OnNoisesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			UserControlRandomNoiseTable table = d as UserControlRandomNoiseTable;
			ObservableCollection<RandomNoiseComponent> newNoises = e.NewValue as ObservableCollection<RandomNoiseComponent>;
			ObservableCollection<RandomNoiseComponent> oldNoises = e.OldValue as ObservableCollection<RandomNoiseComponent>;
			if (oldNoises != null)
			{
				oldNoises.CollectionChanged -= table.OnNoisesCollectionChanged;
			}
			table.OnNoisesCollectionChanged(table, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			if (newNoises != null)
			{
				newNoises.CollectionChanged += table.OnNoisesCollectionChanged;
				table.OnNoisesCollectionChanged(newNoises, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newNoises));
			}
		}

		private void OnNoisesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				foreach (object newItem in e.NewItems)
				{
					UserControlRandomNoiseRow userControlRandomNoiseRow = new UserControlRandomNoiseRow();
					userControlRandomNoiseRow.RemoveRequested += OnRowRemoveRequested;
					RandomNoiseComponent randomNoiseComponent = newItem as RandomNoiseComponent;
					if (randomNoiseComponent != null)
					{
						userControlRandomNoiseRow.Noise = randomNoiseComponent;
					}
					stackPanelRows.Children.Add(userControlRandomNoiseRow);
				}
				return;
			}
			if (e.Action != NotifyCollectionChangedAction.Move)
			{
				if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					{
						foreach (object oldItem in e.OldItems)
						{
							RandomNoiseComponent randomNoiseComponent = oldItem as RandomNoiseComponent;
							if (randomNoiseComponent != null)
							{
								UserControlRandomNoiseRow userControlRandomNoiseRow = null;
								foreach (UserControlRandomNoiseRow child in stackPanelRows.Children)
								{
									if (child.Noise.Id == randomNoiseComponent.Id)
									{
										userControlRandomNoiseRow = child;
										break;
									}
								}
								if (userControlRandomNoiseRow != null)
								{
									userControlRandomNoiseRow.RemoveRequested -= OnRowRemoveRequested;
									stackPanelRows.Children.Remove(userControlRandomNoiseRow);
								}
							}
						}
						return;
					}
				}
				if (e.Action != NotifyCollectionChangedAction.Replace && e.Action == NotifyCollectionChangedAction.Reset)
				{
					UserControlRandomNoiseRow userControlRandomNoiseRow2 = null;
					int count = stackPanelRows.Children.Count;
					for (int i = 0; i < count; i++)
					{
						userControlRandomNoiseRow2 = (stackPanelRows.Children[0] as UserControlRandomNoiseRow);
						if (userControlRandomNoiseRow2 != null)
						{
							userControlRandomNoiseRow2.RemoveRequested -= OnRowRemoveRequested;
						}
						stackPanelRows.Children.RemoveAt(0);
					}
				}
			}
		}

		private void OnRowRemoveRequested(object sender)
		{
			UserControlRandomNoiseRow userControlRandomNoiseRow = sender as UserControlRandomNoiseRow;
			if (userControlRandomNoiseRow != null)
			{
				Noises.Remove(userControlRandomNoiseRow.Noise);
			}
		}

		private void OnAddClick(object sender, RoutedEventArgs e)
		{
			Noises.Add(new RandomNoiseComponent());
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
			Uri resourceLocator = new Uri(rrtza.idezd(31663), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				buttonAdd = (Button)target;
				buttonAdd.Click += OnAddClick;
				break;
			case 2:
				stackPanelRows = (StackPanel)target;
				break;
			default:
				contentLoaded = true;
				break;
			}
		}
	}
}
