/*
 * Holds the per-coordinator workstation count and the name prefix and postfix, and keeps them
 * within limits that depend on the coordinator settings in the shared context. Quantity is clamped
 * on every set to the range 1..MaxQuantity, where MaxQuantity divides the licenses left after the
 * coordinators among them. Changing Quantity raises notifications for the derived total and for
 * the name-length limit. UpdateComputedValues is called when the coordinator count changes: it
 * re-clamps the stored count and refreshes the dependent values. The string indexer returns
 * validation messages for the name parts.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using System.Text.RegularExpressions;

    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Представляет модель настроек клиентских мест разворачиваемой сети
    /// </summary>
    public class WorkstationsDeploymentSettings : NetworkNodesDeploymentSettingsBase
    {
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WorkstationsDeploymentSettings"/>
        /// </summary>
        /// <param name="numberOfAvailableLicenses">Количество доступных лицензий</param>
        /// <param name="context">Контекст выполнения мастера разворачивания начальной сети</param>
        public WorkstationsDeploymentSettings(int numberOfAvailableLicenses, InitialNetworkDeploymentContext context)
            : base(numberOfAvailableLicenses, context)
        {
            // Quantity goes through the clamping setter, so the default of 50 is lowered whenever
            // MaxQuantity is smaller. That setter reads DeploymentContext, which the base
            // constructor receives before this body runs.
            this.Quantity = DefaultQuantityValue;
            this.PrefixText = DefaultPrefixValue;
            this.PostfixText = DefaultPostfixValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Получить максимально возможную длину строки имени АРМа без учёта цифровой части в конце имени
        /// </summary>
        public override int MaxLengthOfInnerText
        {
            get
            {
                // Reserves room for the numeric suffix: the digits of Quantity, the digits of the
                // coordinator count, and one separator character. For example, 50 clients and 4
                // coordinators take 2 + 1 + 1 = 4 characters off MaxLengthOfName.
                return MaxLengthOfName - this.Quantity.ToString().Length - this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity.ToString().Length - 1;
            }
        }

        /// <summary>
        /// Получить максимальное количество АРМов в сети
        /// </summary>
        public override int MaxQuantity
        {
            get
            {
                if (this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity != 0)
                {
                    // Shares the licenses left after the coordinators evenly, rounding down. For
                    // example, MaximumAvailable 1000 with 4 coordinators gives (1000 - 4) / 4 =
                    // 249 per coordinator. With zero coordinators, the whole maximum is returned.
                    return (this.MaximumAvailable - this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity) / this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity;
                }
                else
                {
                    return this.MaximumAvailable;
                }
            }
        }

        /// <summary>
        /// Количество клиентских мест, разворачиваемых под одним координатором
        /// </summary>
        public override int Quantity
        {
            get
            {
                return this.quantity;
            }

            set
            {
                // The upper bound is checked first, so if MaxQuantity is below 1 the stored value
                // becomes MaxQuantity rather than 1.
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

                // TotalQuantity and MaxLengthOfInnerText change with the count. PostfixText is
                // announced as well so that its indexer validation, which compares against
                // MaxLengthOfInnerText, is evaluated again.
                this.Notify(() => this.Quantity);

                this.Notify(() => this.TotalQuantity);

                this.Notify(() => this.MaxLengthOfInnerText);

                this.Notify(() => this.PostfixText);
            }
        }

        /// <summary>
        /// Количество клиентских мест, разворачиваемых в сети
        /// </summary>
        public int TotalQuantity
        {
            get
            {
                return this.Quantity * this.DeploymentContext.CoordinatorsDeploymentSettings.Quantity;
            }
        }

        #endregion

        #region Indexers

        public override string this[string columnName]
        {
            get
            {
                // A match against FormatOfNamePattern means the text is invalid, so the pattern
                // describes characters that are not allowed.
                if (columnName == "PrefixText" && Regex.IsMatch(this.PrefixText, FormatOfNamePattern))
                {
                    return Resources.ClientNameFormatContainsInvalidSymbols;
                }

                if (columnName == "PostfixText")
                {
                    if (Regex.IsMatch(this.PostfixText, FormatOfNamePattern))
                    {
                        return Resources.ClientNameFormatContainsInvalidSymbols;
                    }

                    // The length limit is reported only under PostfixText: prefix and postfix
                    // together must fit in the room left after the numeric suffix.
                    if (this.PrefixText.Length + this.PostfixText.Length > this.MaxLengthOfInnerText)
                    {
                        return Resources.ClientNameLengthCantExceed50Symbols;
                    }
                }

                // Null means the named property has no error.
                return null;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// This is for when the coordinator count changes. The stored Quantity is clamped again
        /// here.
        /// </summary>
        public override void UpdateComputedValues()
        {
            // MaxQuantity is announced first, and then the stored count is passed back through the
            // setter to clamp it against the new coordinator count. For example, with 1000
            // licenses, 249 drops to (1000 - 5) / 5 = 199 when the coordinators go from 4 to 5.
            this.Notify(() => this.MaxQuantity);
            this.Quantity = this.quantity;
            this.Notify(() => this.TotalQuantity);
            this.Notify(() => this.MaxLengthOfInnerText);
        }

        #endregion

        #region Fields

        private const string DefaultPrefixValue = "Client ";
        private const string DefaultPostfixValue = "";
        private const int DefaultQuantityValue = 50;

        private int quantity;
        #endregion
    }
}
