using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.SignalProcessing;

namespace ElvaRo.WPF.SignalProcessing.Gui
{
	/// <summary>
	/// Interaktionslogik für SignalReader.xaml
	/// </summary>
	 
	public partial class SignalReader : System.Windows.Controls.UserControl
	{                                       
		public event DataGeneratedEventHandler DataGenerated;
		public event EndOfFileEventHandler EndOfFile;
		public event MarkerReadEventHandler MarkerRead;
		public event StartedEventHandler Started;
		public event StoppedEventHandler Stopped;

		public SignalReader()
		{			
			this.InitializeComponent();
		}

		[Browsable(true)]
		public ElvaRo.WPF.SignalProcessing.SignalReader Reader
		{
			get
			{
				return DataContext as ElvaRo.WPF.SignalProcessing.SignalReader;
			}
			set
			{
				DataContext = value;
			}
		}
				     
		private void FireStoppedEvent()
		{
			if (this.Stopped != null)
				this.Stopped();
		}

		private void FireStartedEvent(StartedEventArgs args)
		{
			if (this.Started != null)
				this.Started(args);
		}

		private void FireMarkerReadEvent(MarkerReadEventArgs args)
		{
			if (this.MarkerRead != null)
				this.MarkerRead(args);
		}

		private void FireEndOfFileEvent()
		{
			if (this.EndOfFile != null)
				this.EndOfFile();
		}

		private void FireDataGeneratedEvent(DataGeneratedEventArgs args)
		{
			if (this.DataGenerated != null)
				this.DataGenerated(args);
		}

		private void UserControlReaderDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ElvaRo.WPF.SignalProcessing.SignalReader t_oldReader = e.OldValue as ElvaRo.WPF.SignalProcessing.SignalReader;
			ElvaRo.WPF.SignalProcessing.SignalReader t_newReader = e.NewValue as ElvaRo.WPF.SignalProcessing.SignalReader;

			// Unbindung
			if (t_newReader == null)
			{
				if (t_oldReader != null)
				{
					t_oldReader.DataGenerated -= new DataGeneratedEventHandler(FireDataGeneratedEvent);
					t_oldReader.EndOfFile -= new EndOfFileEventHandler(FireEndOfFileEvent);
					t_oldReader.MarkerRead -= new MarkerReadEventHandler(FireMarkerReadEvent);
					t_oldReader.Started -= new StartedEventHandler(FireStartedEvent);
					t_oldReader.Stopped -= new StoppedEventHandler(FireStoppedEvent);
					t_oldReader.StopRequest();
				}
			}
			// Outer and Inner
			else
			{
				if (t_oldReader != null)
				{	
					t_oldReader.DataGenerated -= new DataGeneratedEventHandler(FireDataGeneratedEvent);
					t_oldReader.EndOfFile -= new EndOfFileEventHandler(FireEndOfFileEvent);
					t_oldReader.MarkerRead -= new MarkerReadEventHandler(FireMarkerReadEvent);
					t_oldReader.Started -= new StartedEventHandler(FireStartedEvent);
					t_oldReader.Stopped -= new StoppedEventHandler(FireStoppedEvent);
					t_oldReader.StopRequest();
				}

				t_newReader.DataGenerated += new DataGeneratedEventHandler(FireDataGeneratedEvent);
				t_newReader.EndOfFile += new EndOfFileEventHandler(FireEndOfFileEvent);
				t_newReader.MarkerRead += new MarkerReadEventHandler(FireMarkerReadEvent);
				t_newReader.Started += new StartedEventHandler(FireStartedEvent);
				t_newReader.Stopped += new StoppedEventHandler(FireStoppedEvent);
			}
		}
	}
}
