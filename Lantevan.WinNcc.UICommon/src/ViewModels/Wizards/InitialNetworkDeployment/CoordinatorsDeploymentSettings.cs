/*
 * Sets up coordinator creation for the initial deployment: by default 10 coordinators named from
 * the prefix "Coordinator ", a quantity kept between 1 and the license-based maximum, and
 * IDataErrorInfo checks on the name prefix and postfix. The name length left for prefix and
 * postfix shrinks as the quantity gains digits, so each Quantity change re-notifies the dependent
 * values.
 */
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    internal class CoordinatorsDeploymentSettings : NetworkNodesDeploymentSettingsBase
    {
        private const string DefaultPostfixValue = "";
        private const string DefaultPrefixValue = "Coordinator ";
        private const int DefaultQuantityValue = 10;

        #region Конструкторы

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="CoordinatorsDeploymentSettings"/>.
        /// </summary>
        /// <param name="numberOfAvailableLicenses">Количество доступных лицензий.</param>
        /// <param name="context">Контекст развертывания начальной схемы.</param>
        public CoordinatorsDeploymentSettings(int numberOfAvailableLicenses, InitialNetworkDeploymentContext context) :
            base(numberOfAvailableLicenses, context)
        {
            // This goes through the clamping setter, so with a MaximumAvailable of 3 from the base
            // constructor, the default 10 becomes 3.
            this.Quantity = DefaultQuantityValue;
            this.PrefixText = DefaultPrefixValue;
            this.PostfixText = DefaultPostfixValue;
        }

        #endregion

        #region Реализация интерфейса INetworkNodesDeploymentSettings

        /// <summary>
        /// См. описание члена <see cref="NetworkNodesDeploymentSettingsBase"/>.
        /// </summary>
        public override int MaxLengthOfInnerText
        {
            // This is 50 minus the digit count of Quantity: 10 gives 48, and 100 gives 47.
            get { return MaxLengthOfName - this.Quantity.ToString().Length; }
        }

        /// <summary>
        /// См. описание члена <see cref="NetworkNodesDeploymentSettingsBase"/>.
        /// </summary>
        public override int MaxQuantity
        {
            get { return this.MaximumAvailable; }
        }

        private int quantity;

        /// <summary>
        /// См. описание члена <see cref="INetworkNodesDeploymentSettings"/>.
        /// </summary>
        public override int Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                // The maximum is checked first. With MaxQuantity 0, a positive value stores 0
                // while a value below 1 stores 1; with MaxQuantity 20, 25 stores 20 and 0 stores
                // 1.
                if (value > this.MaxQuantity)
                {
                    this.quantity = this.MaxQuantity;
                }
                else if (value < 1)
                {
                    this.quantity = 1;
                }
                else
                {
                    this.quantity = value;
                }

                // MaxLengthOfInnerText depends on the digit count, and PostfixText is re-notified
                // so its length check runs again against the new limit.
                this.Notify("Quantity");
                this.Notify(() => this.MaxLengthOfInnerText);
                this.Notify(() => this.PostfixText);
            }
        }

        #endregion

        #region Реализация IDataErrorInfo

        /// <summary>
        /// Возвращает сообщение о ошибке в конкретном свойстве объекта.
        /// </summary>
        /// <param name="columnName">Имя свойства, в котором найдена ошибка.</param>
        /// <returns>Сообщение о ошибке в указанном свойстве.</returns>
        public override string this[string columnName]
        {
            get
            {
                if (columnName == "PrefixText")
                {
                    if (Regex.IsMatch(this.PrefixText, FormatOfNamePattern))
                    {
                        return Resources.FormatOfCoordinatorNameContainsInvalidSymbols;
                    }
                }

                if (columnName == "PostfixText")
                {
                    if (Regex.IsMatch(this.PostfixText, FormatOfNamePattern))
                    {
                        return Resources.FormatOfCoordinatorNameContainsInvalidSymbols;
                    }

                    // The combined length is checked only under PostfixText, so an over-long
                    // prefix is reported on the postfix. For example, with Quantity 10 the limit
                    // is 48, and the 12-character default prefix plus a 37-character postfix gives
                    // 49, which is an error.
                    if (this.PrefixText.Length + this.PostfixText.Length > this.MaxLengthOfInnerText)
                    {
                        return Resources.CoordinatorNameLengthCantExceed50Symbols;
                    }
                }

                // Null means the property has no error.
                return null;
            }
        }

        #endregion
    }
}
