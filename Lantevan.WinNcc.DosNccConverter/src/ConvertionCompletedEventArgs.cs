/*
 * Progress data for a finished converting step: its zero-based index, the total number of steps,
 * the step's type and an optional next-step type.
 */
using System;

namespace Lantevan.WinNcc.DosNccConverter
{
	public class ConvertionCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// converterType is required and a null value throws ArgumentNullException;
		/// typeOfNextConvertor may be null.
		/// </summary>
		public ConvertionCompletedEventArgs(uint stepIndex, uint stepsAmount, Type converterType, Type typeOfNextConvertor) 
		{
			if(converterType == null)
			{
				throw new ArgumentNullException("converterType");
			}
			StepIndex = stepIndex;
			StepsAmount = stepsAmount;
			ConverterType = converterType;
			TypeOfNextConvertor = typeOfNextConvertor;
		}

		public Type ConverterType { get; private set; }

		public uint StepIndex { get; private set; }

		public uint StepsAmount { get; private set; }

		public Type TypeOfNextConvertor { get; private set; }
	}
}
