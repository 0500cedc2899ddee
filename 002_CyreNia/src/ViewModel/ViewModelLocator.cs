/*
 * Sets up the SimpleIoc container once, in the static constructor, registering the services and
 * view models and making the container the ServiceLocator provider. The instance properties
 * resolve from it for XAML binding. SimpleIoc returns the same instance for a type on each call,
 * so every binding shares one view model or service. The static Cleanup tears everything down: it
 * cleans each view model and then the media service, then unregisters view models before services.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Threading;
using CyreNia.Services;

namespace CyreNia.ViewModel
{
	public class ViewModelLocator
	{
		static ViewModelLocator()
		{
			// This must come before any property is read, since every property resolves through
			// ServiceLocator.Current.
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
			SimpleIoc.Default.Register<IDataService, DataService>();
			SimpleIoc.Default.Register<IMediaService, MediaService>();
			SimpleIoc.Default.Register<IDialogService, DialogService>();
			SimpleIoc.Default.Register<IConnectionService, ConnectionService>();
			SimpleIoc.Default.Register<ISerializerService, DataContractSerializationService>();

			SimpleIoc.Default.Register<ApplicationViewModel>();
			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<CreateChart>();
			SimpleIoc.Default.Register<TestViewModel>();
			SimpleIoc.Default.Register<ConnectionsViewModel>();
			SimpleIoc.Default.Register<AxesViewModel>();
			SimpleIoc.Default.Register<ShowsViewModel>();
			SimpleIoc.Default.Register<CreateChartManager>();
			SimpleIoc.Default.Register<VideoPlayerViewModel>();
		}

		public ApplicationViewModel ApplicationViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<ApplicationViewModel>();
			}
		}

		public MainViewModel MainViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<MainViewModel>();
			}
		}

		public ConnectionsViewModel ConnectionsViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<ConnectionsViewModel>();
			}
		}

		public TestViewModel TestViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<TestViewModel>();
			}
		}

		public IDataService DataService
		{
			get
			{
				return ServiceLocator.Current.GetInstance<IDataService>();
			}
		}

		public IConnectionService ConnectionService
		{
			get
			{
				return ServiceLocator.Current.GetInstance<IConnectionService>();
			}
		}

		public AxesViewModel AxesViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<AxesViewModel>();
			}
		}

		public ShowsViewModel ShowsViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<ShowsViewModel>();
			}
		}

		public VideoPlayerViewModel VideoPlayerViewModel
		{
			get
			{
				return ServiceLocator.Current.GetInstance<VideoPlayerViewModel>();
			}
		}

		/// <summary>
		/// Lets callers check whether the container still holds a type, for example after Cleanup
		/// has unregistered it.
		/// </summary>
		public static bool IsRegistered<T>()
		{
			return SimpleIoc.Default.IsRegistered<T>();
		}

		public static void Cleanup()
		{
			// View models are cleaned before anything is unregistered, so their Cleanup can still
			// use the data and media services they detach from.
			SimpleIoc.Default.GetInstance<ApplicationViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<MainViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<TestViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<AxesViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<CreateChartManager>().Cleanup();
			SimpleIoc.Default.GetInstance<ConnectionsViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<ShowsViewModel>().Cleanup();
			SimpleIoc.Default.GetInstance<VideoPlayerViewModel>().Cleanup();
			// The media service is cleaned after VideoPlayerViewModel, which has already detached
			// its handler from it.
			SimpleIoc.Default.GetInstance<IMediaService>().Cleanup();

			// The static constructor never runs again, so once these calls finish the container
			// stays empty for the rest of the process.
			SimpleIoc.Default.Unregister<VideoPlayerViewModel>();
			SimpleIoc.Default.Unregister<ShowsViewModel>();
			SimpleIoc.Default.Unregister<ConnectionsViewModel>();
			SimpleIoc.Default.Unregister<CreateChartManager>();
			SimpleIoc.Default.Unregister<AxesViewModel>();
			SimpleIoc.Default.Unregister<TestViewModel>();
			SimpleIoc.Default.Unregister<MainViewModel>();
			SimpleIoc.Default.Unregister<ApplicationViewModel>();
			SimpleIoc.Default.Unregister<ISerializerService>();
			SimpleIoc.Default.Unregister<IDialogService>();
			SimpleIoc.Default.Unregister<IMediaService>();
			SimpleIoc.Default.Unregister<IDataService>();
			SimpleIoc.Default.Unregister<IConnectionService>();
		}
	}
}
