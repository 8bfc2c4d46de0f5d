using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;

using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.FileWatcher.Service
{
	/// <summary>
	/// Запускает наблюдение за каталогом по настройкам секции watcherSettings и передает серверу созданные пакеты.
	/// </summary>
	public class FileWatcherController
	{
		#region Methods

		/// <summary>
		/// Регистрирует клиентов служб сервера и запускает наблюдение за каталогом.
		/// Относительные пути настроек берутся от каталога программы.
		/// </summary>
		public void Start()
		{
			var settings = (FileWatcherSettings)ConfigurationManager.GetSection(FileWatcherSettings.ConfigurationSectionName);

			ServiceLocator.Current.RegisterInstance(ServiceClient<IServerStateService>.Create());
			ServiceLocator.Current.RegisterInstance(ServiceClient<IDataService>.Create());
			this.fileTransferService = ServiceClient<IFileTransferService>.Create();
			ServiceLocator.Current.RegisterInstance(this.fileTransferService);

			var workDirectory = GetFullPath(settings.OutputWorkDirectory);
			this.watcher = new FileWatcher();
			this.watcher.OnParsingComplete += this.SendPackage;
			this.watcher.Start(
				GetFullPath(settings.WatchDirectory),
				GetFullPath(settings.DefaultDestinationPath),
				settings.UseTransportCatalog,
				Path.Combine(workDirectory, "Packages"),
				Path.Combine(workDirectory, "Corrupted"),
				settings.DestinationPaths.ToDictionary(item => item.Key, item => GetFullPath(item.Value)));
		}

		/// <summary>
		/// Останавливает наблюдение.
		/// </summary>
		public void Stop()
		{
			if (this.watcher != null)
			{
				this.watcher.Stop();
			}
		}

		private static string GetFullPath(string path)
		{
			return string.IsNullOrEmpty(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
		}

		/// <summary>
		/// Передает серверу пакет, созданный при разборе файла; переданный пакет удаляется, непереданный остается в каталоге пакетов.
		/// </summary>
		private void SendPackage(object sender, FileParsingCompleteEventArgs e)
		{
			var packagePath = e.Result.PackageFilePath;
			if (!e.Result.Success || packagePath == null)
			{
				return;
			}

			try
			{
				using (var content = File.OpenRead(packagePath))
				{
					this.fileTransferService.ReceiveIncomingPackage(
						new IncomingPackageData { Content = content, EnvelopeFileName = Path.GetFileName(e.EnvelopeFileName) });
				}

				File.Delete(packagePath);
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, ModuleName);
			}
		}

		#endregion
		#region Fields

		private const string ModuleName = "FileWatcher";

		private IFileTransferService fileTransferService;

		private FileWatcher watcher;

		#endregion

		/// <summary>
		/// Клиент службы сервера по точке подключения контракта из секции system.serviceModel/client. Канал открывается
		/// при первом вызове (служба запускается и без сервера) и служит, пока вызов не упадет: следующий откроет новый.
		/// Канал без сессии (потоковая передача) служит одному вызову.
		/// </summary>
		private sealed class ServiceClient<T> : RealProxy
		{
			private ChannelFactory<T> factory;

			private T channel;

			private ServiceClient()
				: base(typeof(T))
			{
			}

			public static T Create()
			{
				return (T)new ServiceClient<T>().GetTransparentProxy();
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				try
				{
					if (this.factory == null)
					{
						this.factory = new ChannelFactory<T>("*");
						this.channel = this.factory.CreateChannel();
					}

					var result = call.MethodBase.Invoke(this.channel, call.Args);
					if (string.IsNullOrEmpty(((IContextChannel)this.channel).SessionId))
					{
						this.factory.Close();
						this.factory = null;
					}

					return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
				}
				catch (Exception ex)
				{
					this.factory?.Abort();
					this.factory = null;
					return new ReturnMessage((ex as TargetInvocationException)?.InnerException ?? ex, call);
				}
			}
		}
	}
}
