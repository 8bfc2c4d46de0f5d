/*
 * Declares a disposable processor that answers a journal request with journal data.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;


namespace Lantevan.WinNcc.Journals
{
	public interface IJournalRequestProcessor : IDisposable
	{
		JournalDataDto GetData(JournalRequest request);
	}
}
