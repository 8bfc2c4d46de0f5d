/*
 * Checks and repairs the chained imitos of journal action records and their participants.
 * CheckAndCorrectInvalidRecords collects entries whose own sign fails into two instance lists,
 * re-signs them and clears the lists. It then compares the stored total imito with one rebuilt
 * from all record imitos and recomputes it on a mismatch.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.Repositories;

namespace Lantevan.WinNcc.Edm.Helpers
{
	/// <summary>
	/// Хелпер jспользуется для проверки и коррекции имитовставок записей журнала.
	/// </summary>
	public class JournalImitoHelper
	{
		private readonly IList<Participant> incorrectParticipants;
		private readonly IList<ActionRecord> incorrectRecords;
		private readonly IJournalRepository repository;

		public JournalImitoHelper(IJournalRepository repository)
		{
			incorrectParticipants = new List<Participant>(50);
			incorrectRecords = new List<ActionRecord>(50);
			this.repository = repository;
		}

		/// <summary>
		/// Вычисление имитовставки для новой записи.
		/// </summary>
		public byte[] CalculateImitoForNewRecords(ActionRecord actionRecord)
		{
			// The chain continues from the stored total. The record's sign, then each
			// participant's sign in SignRepresentation order, each with the same four-byte suffix,
			// go through ComputeImitoForDataBlock, whose ref argument carries the running value
			// from call to call.
			CurrentRecordCount recordCount = repository.GetTotalRecordCount();
			byte[] totalImito = recordCount.Sign;
			HashProvider.ComputeImitoForDataBlock(actionRecord.Sign.Concat(new byte[] { 204, 204, 204, 204 }).ToArray(), ref totalImito);

			foreach (Participant participant in actionRecord.Participant.OrderBy(i => i.SignRepresentation))
			{
				HashProvider.ComputeImitoForDataBlock(participant.Sign.Concat(new byte[] { 204, 204, 204, 204 }).ToArray(), ref totalImito);
			}

			return totalImito;
		}

		/// <summary>
		/// Проверка записей и участников на целостность.
		/// </summary>
		public bool CheckAndCorrectInvalidRecords()
		{
			FindIncorrectRecordsAndParticipants();

			// Any bad record or participant ends the check with false after re-signing and a total
			// recalculation, and the old total is not compared.
			if (incorrectParticipants.Any() || incorrectRecords.Any())
			{
				RecalculateImitoForIncorrectRecordsAndParticipants();
				RecalculateTotalImito();
				return false;
			}

			byte[] totalImito = CalculateTotalImito();

			CurrentRecordCount recordCount = repository.GetTotalRecordCount();

			// True comes back only when every sign checked out and the stored total equals the
			// rebuilt one.
			if (!recordCount.Sign.SequenceEqual(totalImito))
			{
				WinNccLogger.WriteError("Incorrect total imito", "Journal");
				WinNccLogger.WriteDebug(string.Format("Current total imito: {0}", System.BitConverter.ToString(recordCount.Sign)), "AuditLogging");
				WinNccLogger.WriteDebug(string.Format("Calculated total imito: {0}", System.BitConverter.ToString(totalImito)), "AuditLogging");
				RecalculateTotalImito();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Пересчет общей имитовставки. N_total
		/// </summary>
		public void RecalculateTotalImito()
		{
			CurrentRecordCount recordCount = repository.GetTotalRecordCount();

			// The total is rebuilt from all record imitos rather than extended from the previous
			// value.
			recordCount.Sign = CalculateTotalImito();

			WinNccLogger.WriteInformation(string.Format("Recalculate total imito: {0}", System.BitConverter.ToString(recordCount.Sign)), "AuditLogging");
		}

		private byte[] CalculateTotalImito()
		{
			IEnumerable<byte[]> recordsImitos = repository.GetAllActionRecordsImitos();

			// Unlike CalculateImitoForNewRecords, this fold starts from a fresh eight-byte buffer
			// and walks the record imitos in the order the repository returns them.
			var totalImito = new byte[8];

			foreach (byte[] imit in recordsImitos)
			{
				HashProvider.ComputeImitoForDataBlock(imit.Concat(new byte[] { 204, 204, 204, 204 }).ToArray(), ref totalImito);
			}

			return totalImito;
		}

		private void FindIncorrectRecordsAndParticipants()
		{
			System.Collections.Generic.IEnumerable<ActionRecord> records = repository.GetAllActionRecords();

			// Records go by Id and participants by SignRepresentation, which fixes the log order.
			// The lists are not cleared here, so they rely on
			// RecalculateImitoForIncorrectRecordsAndParticipants emptying them after each pass.
			foreach (ActionRecord actionRecord in records.OrderBy(i => i.Id))
			{
				if (!actionRecord.CheckSign())
				{
					this.incorrectRecords.Add(actionRecord);
					WinNccLogger.WriteError(string.Format("Incorrect action record: {0}", actionRecord), "Journal");
				}

				foreach (Participant participant in actionRecord.Participant.OrderBy(i => i.SignRepresentation))
				{
					if (!participant.CheckSign())
					{
						this.incorrectParticipants.Add(participant);
						WinNccLogger.WriteError(string.Format("Incorrect participant: {0}", participant), "Journal");
					}
				}
			}
		}

		/// <summary>
		/// Перерасчёт имитовставок записей и участников, чьи имитовставки не совпадают с расчётными
		/// </summary>
		private void RecalculateImitoForIncorrectRecordsAndParticipants()
		{
			foreach (ActionRecord record in this.incorrectRecords)
			{
				// A faulty record also has all its participants re-signed, so a participant that
				// is also in the participant list is signed twice.
				record.SetSign();

				foreach (Participant participant in record.Participant)
				{
					participant.SetSign();
				}
			}

			foreach (Participant participant in this.incorrectParticipants)
			{
				participant.SetSign();
			}

			this.incorrectRecords.Clear();
			this.incorrectParticipants.Clear();
		}
	}
}
