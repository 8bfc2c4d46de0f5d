/*
 * Declares a disposable logger that writes envelope records to a journal and later updates their
 * event status.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Envelopes;


namespace Lantevan.WinNcc.Journals
{
	public interface IEnvelopeLogger : IDisposable
	{
		void CreateEnvelopeRecord(EnvelopeInformation envelopeInformation, EnvelopeType envelopeType, 
			EnvelopeEventStatus initialEventStatus, IEnumerable<FileContainer> content,
			IDictionary<string, object> additionalProperties, string requestEnvelopeName = null);


		/// <summary>
		/// Takes a request envelope name, the same kind of value CreateEnvelopeRecord accepts as
		/// its optional last argument.
		/// </summary>
		void UpdateEnvelopeStatus(string requestEnvelopeName, EnvelopeEventStatus eventStatus, NetworkNode networkNode);
	}
}
