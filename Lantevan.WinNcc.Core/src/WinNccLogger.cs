/*
 * Writes NLog entries at each level as "category - message", prefixed by "RequestID: <guid>; "
 * when an IRequestInfo registered in the service locator reports a non-empty id. Each method first
 * checks whether its level is enabled and returns before doing any work. The request lookup is
 * resolved once and then cached for the life of the process.
 */
using System;
using System.Runtime.CompilerServices;
using Lantevan.WinNcc.Core.Logging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using NLog;

namespace Lantevan.WinNcc.Core
{
	public static class WinNccLogger
	{
		private static readonly Logger logWriter = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Cached IRequestInfo; it stays null until the locator has a registration.
		/// </summary>
		private static IRequestInfo requestInformation;

		private static IRequestInfo RequestInfo
		{
			get
			{
				// While nothing is registered, this check repeats on each log call; once resolved,
				// the instance is never replaced.
				if (requestInformation == null && ServiceLocator.Current.IsRegistered<IRequestInfo>())
				{
					requestInformation = ServiceLocator.Current.Resolve<IRequestInfo>();
				}

				return requestInformation;
			}
		}

		public static void WriteDebug(string message, string category)
		{
			if (!logWriter.IsDebugEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			// The prefix is placeholder {2}, so it comes first: category "Integrity" and message
			// "Bad file" within a request give "RequestID: <guid>; Integrity - Bad file".
			logWriter.Debug("{2}{0} - {1}", category, message, loggingInformation);
		}

		public static void WriteError(string message, string category)
		{
			if (!logWriter.IsErrorEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Error("{2}{0} - {1}", category, message, loggingInformation);
		}

		public static void WriteError(Exception ex, string category)
		{
			if (!logWriter.IsErrorEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			// Exception overloads without a message format the text as "Category: X" after the
			// prefix instead.
			logWriter.Error(ex, String.Format("{0}Category: {1}", loggingInformation, category));
		}

		public static void WriteError(Exception ex, string message, string category)
		{
			if (!logWriter.IsErrorEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Error(ex, String.Format("{2}{0} - {1}", category, message, loggingInformation));
		}

		public static void WriteFatal(Exception ex, string category)
		{
			if (!logWriter.IsFatalEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();

			logWriter.Fatal(ex, String.Format("{0}Category: {1}", loggingInformation, category));
		}

		public static void WriteFatal(string message, string category)
		{
			if (!logWriter.IsFatalEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Fatal("{2}{0} - {1}", category, message, loggingInformation);
		}

		public static void WriteInformation(string message, string category)
		{
			if (!logWriter.IsInfoEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Info("{2}{0} - {1}", category, message, loggingInformation);
		}

		/// <summary>
		/// The caller-info attributes fill the member name, file path and line from the call site
		/// when callers omit them, and the entry is logged at Trace.
		/// </summary>
		public static void WriteMethodParameters(string parametersInfo, string category, [CallerMemberName]string memberName = "", [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
		{
			if (!logWriter.IsTraceEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Trace(
				"{5}{0} - {1}. '{2}' in '{3}' line number {4}",
				category,
				parametersInfo,
				memberName,
				sourceFilePath,
				sourceLineNumber,
				loggingInformation);
		}

		/// <summary>
		/// Same layout as the string overload, with NLog formatting the object into the {1} slot.
		/// </summary>
		public static void WriteMethodParameters(object parameter, string category, [CallerMemberName]string memberName = "", [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
		{
			if (!logWriter.IsTraceEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();

			logWriter.Trace(
				"{5}{0} - {1}. '{2}' in '{3}' line number {4}",
				category,
				parameter,
				memberName,
				sourceFilePath,
				sourceLineNumber,
				loggingInformation);
		}

		public static void WriteTrace(string message, string category)
		{
			if (!logWriter.IsTraceEnabled)
			{
				return;
			}

			string loggingInformation = GetRequestInfo();
			logWriter.Trace("{2}{0} - {1}", category, message, loggingInformation);
		}

		public static void WriteWarning(string message, string category)
		{
			if (!logWriter.IsWarnEnabled)
			{
				return;
			}
			string loggingInformation = GetRequestInfo();
			logWriter.Warn("{2}{0} - {1}", category, message, loggingInformation);
		}

		private static string GetRequestInfo()
		{
			// The RequestInfo property is read twice here, but once it has been resolved, both
			// reads return the cached instance.
			if (RequestInfo != null)
			{
				var requestId = RequestInfo.RequestId;
				// An empty id, such as WcfRequestInfo gives outside a WCF operation, adds no
				// prefix.
				if (requestId == Guid.Empty)
				{
					return string.Empty;
				}
				else
				{
					return string.Format("RequestID: {0}; ", requestId);
				}
			}
			return string.Empty;
		}
	}
}
