/*
 * Runs the external converter executable against the current server's database instance and own
 * network number, then reinitialises the main view when it exits with 0. ExecuteCommand builds the
 * command line and starts a background task that waits on a named event, then brings the converter
 * window to the foreground. ExecuteConverter first asks the server for a conversion block. If the
 * server refuses, it returns 1 and nothing runs. Once the block is held, the first application
 * window is hidden while the process runs, and the finally block clears the block and sends the
 * completion notice.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public class ConvertDosNccDatabaseCommand : CommandBase
	{
		protected override void ExecuteCommand(object parameter)
		{
			var clientConnectionHelper = new ClientConnectionHelper();
			string hostName = clientConnectionHelper.GetHostName();
			int networkNumber = this.Service.GetOwnNetwork().Number;
			WinNccLogger.WriteDebug(string.Format("Converter start params. server:{0} network:{1}", hostName, networkNumber), "Converter");
			var startInfo = new ProcessStartInfo();
			int cultureLcId = new ClientConnectionHelper().GetCultureLCID();
			// Host and instance name joined with a backslash, e.g. host SRV and instance NCC give
			// SRV\NCC.
			string sqlServerPath = string.Format("{0}\\{1}", hostName, this.Service.GetDatabaseInstanceName());
			// Only the login is passed through QuoteArgument; the other values are numbers or the
			// server path.
			startInfo.Arguments = string.Format("/standalone false /network {0} /server {1} /lcid {2} /login {3}",
				networkNumber, sqlServerPath, cultureLcId, QuoteArgument(this.Service.CurrentUserName));

			WinNccLogger.WriteDebug(startInfo.Arguments, "Converter");
			startInfo.FileName = "Lantevan.WinNcc.Converter.exe";
			startInfo.UseShellExecute = false;
			// This task is not awaited. WaitOne blocks a pool thread until some process sets the
			// named auto-reset event, which starts unsignalled.
			Task.Factory.StartNew(() =>
			                      	{
			                      		var converterRunWaitHandle = new EventWaitHandle(false,
			                      		                                                 EventResetMode.AutoReset,
			                      		                                                 "ConverterRunMutex_{2AA38677-EED7-422B-9E88-1604CAF64B87}");
			                      		converterRunWaitHandle.WaitOne();
			                      		DialogBase.SetForegroundWindow(ConverterWindowSettings.Title);
			                      	});
			WinNccLogger.WriteDebug(startInfo.Arguments, "Converter");
			int exitCode = ExecuteConverter(startInfo);
			var mainWindow =
				Application.Current.Windows.OfType<Window>().FirstOrDefault(win => win.DataContext is MainView);
			if (mainWindow != null && exitCode == 0)
			{
				(mainWindow.DataContext as MainView).Initialize();
			}
		}


		/// <summary>
		/// Null, empty, or values without space, tab or quote are returned unchanged. Otherwise
		/// backslashes before a quote are doubled and the quote escaped, trailing backslashes are
		/// doubled, and the whole is wrapped in quotes. This matches the standard Windows argument
		/// parsing rules: e.g. my dir\ becomes "my dir\\".
		/// </summary>
		private static string QuoteArgument(string value)
		{
			if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { ' ', '\t', '"' }) < 0)
			{
				return value;
			}

			string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
			escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
			return "\"" + escaped + "\"";
		}


		private int ExecuteConverter(ProcessStartInfo startInfo)
		{
			// A fresh request id identifies this conversion's block on the server.
			this.requestId = Guid.NewGuid();
			if (!this.Service.EnableServerBlockForConvertation(Resources.networkEditingIsTemporarilyForbiddenByOtherUser, this.requestId, 5000))
			{
				return 1;
			}

			try
			{
				Task task;
				try
				{
					// The task lambda captures code and sets it from the process exit code, and it
					// is read only after the task has finished.
					int code = 1;
					this.Service.NotifyAboutConvertationStarted();
					Application.Current.Windows.OfType<Window>().First().Hide();
					task = new Task(() =>
					           	{
					           		var converterProcess = Process.Start(startInfo);
					           		converterProcess.WaitForExit();

					           		code = converterProcess.ExitCode;
					           	}, TaskCreationOptions.LongRunning);
					task.Start();
                    // The UI thread polls the task with a 1 ms timeout and calls PushDispatcher
                    // between polls, rather than blocking in a single Wait.
                    while (!task.Wait(1))
                    {
                        Helpers.DispatcherHelper.PushDispatcher();
                    }
                 
					Application.Current.Windows.OfType<Window>().First().Show();
					return code;
				}
				catch (Exception ex)
				{
					// After a failure, the first window is shown again if one exists, and the own
					// network's existence is checked before the error is logged.
					var window = Application.Current.Windows.OfType<Window>().FirstOrDefault();
					if (window != null)
					{
						window.Show();
					}

					this.Service.CheckExistenceOfOwnNetwork();
					WinNccLogger.WriteError(ex, "Converter");
				}
			}
			finally
			{
				// Runs on both success and failure once the block was taken, so the server block
				// is released and completion announced either way.
				this.Service.ClearServerBlockForConvertation();
				this.Service.NotifyAboutConvertationCompleted();
			}

			return 0;
		}
	}
}
