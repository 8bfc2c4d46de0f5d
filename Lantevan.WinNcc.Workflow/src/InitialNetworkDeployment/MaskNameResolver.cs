using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	public class MaskNameResolver
	{
		/// <summary>
		/// The placeholder in name masks is taken from resources, so the text the user types must
		/// match the localized string.
		/// </summary>
		public static readonly string NumberMask = Resources.Number;

		/// <summary>
		/// Возвращает имя координатора, раскрыв маску переданным числом
		/// </summary>
		/// <param name="mask">maкска имени координатора</param>
		/// <param name="coordNumber">число</param>
		/// <param name="maxCoordNumber">максимальный номер координатора</param>
		/// <returns>имя координатора</returns>
		public static string ResolveCoordName(string mask, int coordNumber, int maxCoordNumber)
		{
			// The width comes from the maximum, so numbers are zero-padded. With a maximum of 12,
			// number 3 becomes "03".
			int digitsCount = GetNumberOfDigits(maxCoordNumber);
			string format = "{0:D" + digitsCount + "}";
			return mask.Replace(NumberMask, string.Format(format, coordNumber));
		}

		/// <summary>
		/// Возвращает порядковый номер координатора
		/// </summary>
		/// <param name="nameMask">Маска имени координаторов</param>
		/// <param name="coordName">Имя координатора</param>
		/// <param name="coordCount">Количество координаторов в развертываемой сети</param>
		/// <returns></returns>
		public static int ResolveCoordinatorNumber(string nameMask, string coordName, int coordCount)
		{
			// The number is read at the placeholder's position, with the width of the maximum
			// count. This only works when the text before the placeholder keeps its length after
			// the mask is expanded.
			var numberMaskIndex = nameMask.IndexOf(NumberMask);
			var coordinatorNumberString = coordName.Substring(numberMaskIndex, GetNumberOfDigits(coordCount));
			return int.Parse(coordinatorNumberString);
		}

		/// <summary>
		/// Возвращает имя рабочей станции, раскрыв маску переданными числами
		/// </summary>
		/// <param name="mask">Маска автоимени</param>
		/// <param name="coordNumber">Порядковый номер координатора за которым создается станция</param>
		/// <param name="maxCoordNumber">Максимальный номер координатора</param>
		/// <param name="clientNumber">Количество клиентов за координатором</param>
		/// <param name="maxClientNumber">Максимальное количество клиентов</param>
		/// <returns></returns>
		public static string ResolveWorkstationName(string mask, int coordNumber, int maxCoordNumber, int clientNumber, int maxClientNumber)
		{
			int coordDigitsCount = GetNumberOfDigits(maxCoordNumber);
			int clientDigitsCount = GetNumberOfDigits(maxClientNumber);
			// For example, 3 coordinators and 15 clients give coordinator 2, client 7 as "2-07".
			string format = "{0:D" + coordDigitsCount + "}-{1:D" + clientDigitsCount + "}";
			return mask.Replace(NumberMask, string.Format(format, coordNumber, clientNumber));
		}

		/// <summary>
		/// Возвращает имя рабочей станции, раскрыв маску переданными числом
		/// </summary>
		/// <param name="deployParams">Параметры первоначального развертывания</param>
		/// <param name="coordinatorName">Имя координатора</param>
		/// <param name="clientNumber">Номер клиента</param>
		public static string ResolveWorkstationName(InitialNetworkDeploymentRequest deployParams, string coordinatorName, int clientNumber)
		{
			int coordinatorNumber = ResolveCoordinatorNumber(
				deployParams.CoordinatorNameMask,
				coordinatorName,
				deployParams.NumberOfCoordinators);
			return ResolveWorkstationName(
				deployParams.WorkstationNameMask,
				coordinatorNumber,
				deployParams.NumberOfCoordinators,
				clientNumber,
				deployParams.NumberOfWorkstationsBehindCoordinator);
		}

		private static int GetNumberOfDigits(int maxNumber)
		{
			// maxNumber must be at least 1. For 0 or less, Log10 gives negative infinity or NaN,
			// and the digit count comes out wrong.
			return (int)Math.Floor(Math.Log10(maxNumber)) + 1;
		}
	}
}
