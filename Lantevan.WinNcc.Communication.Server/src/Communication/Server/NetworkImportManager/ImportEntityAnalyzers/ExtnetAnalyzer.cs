/*
 * Turns the differences between the current and previous EN import files into Update operations
 * that set or clear the MFTP and SMTP addresses of network nodes. Analyze gathers every address
 * from both files and maps each one to the cached operation of its node. It then emits updates for
 * added lines, clearing updates for deleted lines that were not re-added with the same type, and
 * updates from the other current lines for nodes being created. Addresses with no known node are
 * skipped throughout.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Contracts;
	using Contracts.Operations;

	public class ExtnetAnalyzer : ImportEntityAnalyzerBase
	{
		/// <summary>
		/// Values of the "Type" column that mark a line as an MFTP or SMTP address; lines of any
		/// other type add nothing but the node Id to their operation.
		/// </summary>
		private const string MftpType = "6";
		private const string SmtpType = "7";

		public ExtnetAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
			: base(deltaContainer, operationCache, currentErrorData, previousErrorData)
		{
		}

		public override IOperationContainer Analyze()
		{
			var container = new OperationContainerBase();

			var currentFileLines = this.GetAllLinesForCurrentFile(ImportFileType.EN);
			var previousFileLines = this.GetAllLinesForPreviousFile(ImportFileType.EN);
			var addedLines = this.GetFilteredAddedLines(ImportFileType.EN);
			var deletedLines = this.GetFilteredDeletedLines(ImportFileType.EN);

			// Union already removes duplicates, so each address reaches GetAllNodesOperation once
			// and its Dictionary.Add never meets a repeated key.
			var allAddresIds = currentFileLines.Select(i => i["Address"]).Union(previousFileLines.Select(i => i["Address"])).Distinct();

			var nodeOperations = this.GetAllNodesOperation(allAddresIds);

			container.AddRange(this.GetUpdateOperations(addedLines, nodeOperations));
			// A deleted line whose address and type reappear among the added lines is a changed
			// value that was already set above, so it must not be cleared afterwards.
			container.AddRange(this.GetDeleteOperations(deletedLines.Where(x => !addedLines.Any(addedLine => addedLine["Address"] == x["Address"] && addedLine["Type"] == x["Type"])), nodeOperations));

			var modifiedLines = currentFileLines.Where(line => !addedLines.Any(addedLine => addedLine["Address"] == line["Address"]));

			// Lines whose address was not added go only to nodes whose cached operation creates
			// them, so a node created in this import also receives its unchanged lines.
			container.AddRange(this.GetUpdateOperations(modifiedLines, nodeOperations.Where(i => i.Value != null && i.Value.OperationMode == OperationMode.Create).ToDictionary(i => i.Key, i => i.Value)));

			return container;
		}

		private IDictionary<string, IOperation> GetAllNodesOperation(IEnumerable<string> allAddresIds)
		{
			var result = new Dictionary<string, IOperation>();
			foreach (var address in allAddresIds)
			{
				var id = this.OperationCache.GetNetworkNodeByNetworkAddress(address);
				// A null entry keeps the address in the map, but both operation builders skip its
				// lines.
				if (id == Guid.Empty)
				{
					result.Add(address, null);
					continue;
				}

				var operation = this.OperationCache.GetOperationById(id);
				result.Add(address, operation);
			}

			return result;
		}

		private IEnumerable<IOperation> GetDeleteOperations(IEnumerable<IDictionary<string, string>> fileLines, IDictionary<string, IOperation> nodeOperations)
		{
			if (!nodeOperations.Any())
			{
				yield break;
			}

			// One Update per address carries the node Id plus an empty MftpAddress or SmtpAddress
			// for each deleted line of those types.
			var linesGroupedList = fileLines.Select(line => new { Address = line["Address"], Type = line["Type"], Value = line["Value"] }).GroupBy(line => line.Address);

			foreach (var group in linesGroupedList)
			{
				var parent = nodeOperations.FirstOrDefault(i => i.Key == group.Key).Value;
				if (parent == null)
				{
					continue;
				}

				var updateOperation = new OperationBase(
					parent.ObjectType,
					OperationMode.Update,
					null);

				updateOperation.OperationData.Add<Guid>("Id", parent.Id);

				foreach (var line in group.ToList())
				{
					if (line.Type == MftpType)
					{
						updateOperation.OperationData.Add<string>("MftpAddress", string.Empty);
					}

					if (line.Type == SmtpType)
					{
						updateOperation.OperationData.Add<string>("SmtpAddress", string.Empty);
					}
				}

				yield return updateOperation;
			}
		}

		private IEnumerable<IOperation> GetUpdateOperations(IEnumerable<IDictionary<string, string>> fileLines, IDictionary<string, IOperation> nodeOperations)
		{
			if (!nodeOperations.Any())
			{
				yield break;
			}

			var linesGroupedList = fileLines.Select(line => new { Address = line["Address"], Type = line["Type"], Value = line["Value"] }).GroupBy(line => line.Address);

			foreach (var group in linesGroupedList)
			{
				var parent = nodeOperations.FirstOrDefault(i => i.Key == group.Key).Value;
				if (parent == null)
				{
					continue;
				}

				var updateOperation = new OperationBase(
					parent.ObjectType,
					OperationMode.Update,
					null);

				updateOperation.OperationData.Add<Guid>("Id", parent.Id);

				foreach (var line in group.ToList())
				{
					if (line.Type == MftpType)
					{
						// Only the text before the first semicolon is kept: "A;B" gives "A", and a
						// value without ';' is kept whole.
						var mftpAddress = line.Value.Split(';')[0];
						updateOperation.OperationData.Add<string>("MftpAddress", mftpAddress);
					}

					if (line.Type == SmtpType)
					{
						updateOperation.OperationData.Add<string>("SmtpAddress", line.Value);
					}
				}

				yield return updateOperation;
			}
		}
	}
}
