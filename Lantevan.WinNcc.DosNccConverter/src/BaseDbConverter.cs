/*
 * Base for a converter that runs a list of registered converting steps against a WinNcc SQL
 * connection. Register adds a step and subscribes to its messages, so OnGetMessageFormConvertor
 * re-raises them through ConvertorMessageGenerated with the converter as sender. Derived classes
 * implement InitConvertors, CreateLinksWithNcc and Convert. They report progress through
 * NotifyConvertionStepCompleted and can empty the import tables with CleanImportTables. Dispose
 * disposes the connection, unsubscribes from every registered step and then calls the
 * ProtectedDispose hook.
 */
using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
	public abstract class BaseDbConverter : IDisposable
	{
		#region Constants and Fields

		/// <summary>
		/// Backing delegate for ConvertionCompleted, changed only through compare-exchange in the
		/// event accessors.
		/// </summary>
		private EventHandler<ConvertionCompletedEventArgs> _convertionCompletedEventHandler;

		private EventHandler<MessageEventArgs> _convertorMessageEventHandler;

		#endregion

		#region Constructors and Destructors

		protected BaseDbConverter()
		{
			LocalCache = new LocalCache();
			MessageBuilder = new ConverterMessageBuilder();
			Convertors = new List<BaseConvertingStep>();
		}

		#endregion

		#region Public Events

		public event EventHandler<ConvertionCompletedEventArgs> ConvertionCompleted
		{
			add
			{
				// Lock-free add: combine with the delegate last read and store the result only if
				// the field still holds that delegate; otherwise CompareExchange returns the newer
				// value and the loop retries with it, so concurrent subscriptions are not lost.
				EventHandler<ConvertionCompletedEventArgs> handler = _convertionCompletedEventHandler;
				EventHandler<ConvertionCompletedEventArgs> assumed;

				do
				{
					assumed = handler;
					var newHandler = (EventHandler<ConvertionCompletedEventArgs>) Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _convertionCompletedEventHandler, newHandler, assumed);
				} while (handler != assumed);
			}

			remove
			{
				// Same retry loop as add, using Delegate.Remove; removing a handler that was never
				// added leaves the list unchanged.
				EventHandler<ConvertionCompletedEventArgs> handler = _convertionCompletedEventHandler;
				EventHandler<ConvertionCompletedEventArgs> assumed;

				do
				{
					assumed = handler;
					var newHandler = (EventHandler<ConvertionCompletedEventArgs>) Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _convertionCompletedEventHandler, newHandler, assumed);
				} while (handler != assumed);
			}
		}

		public event EventHandler<MessageEventArgs> ConvertorMessageGenerated
		{
			add
			{
				// Same compare-exchange pattern as ConvertionCompleted, applied to the message
				// event.
				EventHandler<MessageEventArgs> handler = _convertorMessageEventHandler;
				EventHandler<MessageEventArgs> assumed;

				do
				{
					assumed = handler;
					var newHandler = (EventHandler<MessageEventArgs>) Delegate.Combine(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _convertorMessageEventHandler, newHandler, assumed);
				} while (handler != assumed);
			}
			remove
			{
				EventHandler<MessageEventArgs> handler = _convertorMessageEventHandler;
				EventHandler<MessageEventArgs> assumed;

				do
				{
					assumed = handler;
					var newHandler = (EventHandler<MessageEventArgs>) Delegate.Remove(assumed, value);
					handler = System.Threading.Interlocked.CompareExchange(ref _convertorMessageEventHandler, newHandler, assumed);
				} while (handler != assumed);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Steps in registration order; a step's position is the index reported on completion and
		/// the order of GetErrorsResult.
		/// </summary>
		protected List<BaseConvertingStep> Convertors { get; set; }

		protected string DosNccPath { get; set; }

		protected ILicenseContainer LicenseContainer { get; set; }

		protected ILocalCache LocalCache { get; set; }

		protected ConverterMessageBuilder MessageBuilder { get; private set; }

		protected SqlConnection WinNccConnection { get; set; }

		#endregion

		#region Public Methods

		public abstract void Convert();

		/// <summary>
		/// Collects one error tuple per registered step, in registration order; the result is empty
		/// when no step was registered.
		/// </summary>
		public IEnumerable<Tuple<string, int>> GetErrorsResult()
		{
			var result = new List<Tuple<string, int>>();
			foreach (var convertor in Convertors)
			{
				var stepErrorsResult = convertor.GetErrorsResult();
				result.Add(stepErrorsResult);
			}

			return result;
		}

		public void Dispose()
		{
			// WinNccConnection is only set by derived classes, so it can still be null here.
			if (WinNccConnection != null)
			{
				WinNccConnection.Dispose();
			}

			// Unsubscribing drops the references the steps' events hold back to this converter.
			foreach (var convertor in Convertors)
			{
				convertor.ConvertorMessageGenerated -= OnGetMessageFormConvertor;
			}

			// Derived cleanup runs last, after the connection is disposed.
			ProtectedDispose();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Registration order sets the step index, and this subscription is what lets step messages
		/// reach ConvertorMessageGenerated.
		/// </summary>
		protected void Register(BaseConvertingStep converter)
		{
			Convertors.Add(converter);
			converter.ConvertorMessageGenerated += OnGetMessageFormConvertor;
		}

		protected void CleanImportTables()
		{
			try
			{
				// The connection is opened only when it is Closed; any other state is used as it
				// is.
				if (WinNccConnection.State == System.Data.ConnectionState.Closed)
				{
					WinNccConnection.Open();
				}

				// Runs the Import.CleanImportTables procedure with a command timeout of 600; any
				// failure is logged and swallowed, so the caller gets no signal of it.
				var cmdTrunc = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
				cmdTrunc.CommandText = "EXEC [Import].CleanImportTables";
				cmdTrunc.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Converter");
			}
		}

		protected void GetInformationAboutConvertor(BaseConvertingStep converter)
		{
			// Reads the step's description attribute, inherited ones included, and emits its
			// Information text as a general Information message; a step without the attribute or
			// with blank text emits nothing.
			var descriptionAttr = converter.GetType().GetCustomAttributes(typeof(TempExportConvertionDescriptionAttribute), true).FirstOrDefault()
			                      as TempExportConvertionDescriptionAttribute;

			if (descriptionAttr != null && !string.IsNullOrWhiteSpace(descriptionAttr.Information))
			{
				var infoMessage = descriptionAttr.Information;
				this.OnGetMessageFormConvertor(converter, new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Information, infoMessage));
			}
		}

		protected void NotifyConvertionStepCompleted(BaseConvertingStep step)
		{
			// StepIndex is the zero-based position in Convertors: finishing the third of five
			// registered steps reports 2 and 5. The next-convertor type is always passed as null.
			var currentStepIndex = Convertors.IndexOf(step);
			var stepsAmount = Convertors.Count;
			var currentTypeOfStep = step.GetType();
			// The delegate is copied to a local so that a concurrent unsubscribe between the null
			// check and the call cannot clear it.
			var completedEvent = _convertionCompletedEventHandler;
			if (completedEvent != null)
			{
				completedEvent(this, new ConvertionCompletedEventArgs((uint) currentStepIndex, (uint) stepsAmount, currentTypeOfStep, null));
			}
		}

		/// <summary>
		/// Empty hook for derived classes to adjust a created link; the base does nothing.
		/// </summary>
		protected virtual void PostProcessLink(IObjectsLink2 link, IEntityRepository repository)
		{ }

		protected void OnGetMessageFormConvertor(object sender, MessageEventArgs e)
		{
			// Re-raises with this converter as sender, so subscribers see the converter rather
			// than the step.
			if (_convertorMessageEventHandler != null)
			{
				_convertorMessageEventHandler(this, e);
			}
		}

		protected abstract void InitConvertors(string winNccConnectionString, ILicenseContainer licenseContainer);

		protected abstract void CreateLinksWithNcc();

		protected virtual void ProtectedDispose()
		{}

		#endregion
	}
}
