/*
 * Saves the events of an operation log view model to a text file. One SaveFileDialog is built in
 * the constructor and reused on every run; only its default file name is reset, using the time of
 * the latest event. The command is enabled only while the source reports that events can be saved.
 * Each event is written as one tab-separated line of time, type label and message.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lantevan.WinNcc.UICommon.Commands
{
	public class SaveOperationLogCommand : CommandBase
	{
		/// <summary>
		/// The same dialog instance serves every execution, so only FileName is set anew each time.
		/// </summary>
		readonly SaveFileDialog saveDialog;
		IOperationLogViewModel source;

		public SaveOperationLogCommand(IOperationLogViewModel source)
		{
			this.source = source;

			saveDialog = new SaveFileDialog()
			{
				DefaultExt = "txt",
				CheckPathExists = true,
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
				AddExtension = true,
				Filter = Resources.SaveTxtFileTypeDescription,
				OverwritePrompt = true
			};

			this.Name = Resources.saveToFile;
		}

		protected override bool CanExecuteCommand(object parameter)
		{
			return this.source.CanSaveEvents;
		}

		protected override void ExecuteCommand(object parameter)
		{
			// The default name is the latest MessageTime, or the current time when the log is
			// empty, formatted as year, month, day, hour and minute digits with no separators,
			// plus ".txt".
			saveDialog.FileName = string.Format("{0}.txt", (this.source.Events.Any() ? this.source.Events.Max(item => item.MessageTime) : DateTime.Now).ToString("yyyyMMddHHmm"));

			if (saveDialog.ShowDialog() == true)
			{
				// File.Create overwrites an existing file; the user has already confirmed that
				// through OverwritePrompt.
				using (FileStream outStream = File.Create(saveDialog.FileName))
				{
					SaveOperationLog(outStream, this.source.Events);
				}
			}
		}

		private static void SaveOperationLog(System.IO.Stream outStream, IEnumerable<OperationProgressLogMessage> messages)
		{
			// Text is encoded with code page 1251. Disposing the writer also closes the file
			// stream passed in.
			using (StreamWriter writer = new StreamWriter(outStream, Encoding.GetEncoding(1251)))
			{
				foreach (var log in messages)
				{
					// The time is formatted with the current culture's default date and time
					// pattern.
					string messageTime = log.MessageTime.ToString();
					string messageType;
					switch (log.MessageType)
					{
						case Lantevan.WinNcc.EventHandling.Common.MessageType.Information:
							// Information messages get a run of spaces instead of a label, so the
							// type column is never empty.
							messageType = "         ";
							break;
						case Lantevan.WinNcc.EventHandling.Common.MessageType.Error:
							messageType = Resources.ErrorOperationLog;
							break;
						case Lantevan.WinNcc.EventHandling.Common.MessageType.ValidationMessage:
							messageType = Resources.ValidationMessageOperationLog;
							break;
						default:
							// Any message type not listed above is written as "???".
							messageType = "???";
							break;
					}
					writer.WriteLine("{0}\t{1}\t{2}", messageTime, messageType, log.Message);
				}
			}
		}
	}
}
