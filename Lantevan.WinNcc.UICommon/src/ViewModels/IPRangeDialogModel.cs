using System;
using System.Text.RegularExpressions;
using System.Windows;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Dialog model for entering one address or an address range. OK closes it only after format,
    /// bound order and overlap with Ranges are checked.
    /// </summary>
    public class IPRangeDialogModel : DialogPageViewModel
    {
        #region Поля

        private readonly string IntersectIpAddressesRangeMessage = Resources.SpecifiedRangeOfIPAddressesIsAlreadyInListCheckRangeBounds;
        private readonly string IntersectIpAddressMessage = Resources.SpecifiedIPAddressAlreadyExistsInListOrIsInRangeInputOtherIPAddress;
        private readonly string LowBoundGreaterThanHighBound = Resources.LowBoundGreaterThanHighBound;

        #endregion

        #region Конструкторы
        public IPRangeDialogModel()
        {
            Size = new Size(500, 200);
            // OK runs validation instead of closing the dialog at once.
            OkCommand.ExecuteDelegate = ExecuteOkCommand;
        }
        #endregion

        #region Методы
        
        /// <summary>
        /// Определяет пересекаются ли введенные пользователем границы диапазона с существующими диапазонами ip-адресов
        /// </summary>
        /// <param name="ipLeft">Нижняя граница диапазона.</param>
        /// <param name="ipRight">Верхняя граница диапазона.</param>
        private bool CheckHitToListOfTunnelIpRanges(string ipLeft, string ipRight)
        {
            // When Ranges has not been set, there is nothing to compare against and any entry is
            // accepted.
            if (Ranges != null)
            {
                foreach (TunnelIPRangeViewModel range in Ranges)
                {
                    var ipLeft1 = string.Empty;
                    var ipRight1 = string.Empty;

                    // For an existing single-address entry, the upper bound stays string.Empty.
                    // The IPLeft and IPRight fields of that entry are ignored.
                    if (range.UseSingleIPAddress)
                    {
                        ipLeft1 = range.SingleIP;
                    }
                    else
                    {
                        ipLeft1 = range.IPLeft;
                        ipRight1 = range.IPRight;
                    }

                    // The first intersecting entry ends the search. Later entries are not looked
                    // at.
                    if (IPAddressHelper.IsIntersect(ipLeft, ipRight, ipLeft1, ipRight1))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Обработка команды нажатия кнопки OK.
        /// </summary>
        /// <param name="window">Диалоговое окно.</param>
        private void ExecuteOkCommand(object window)
        {
            try
            {
                // Setting DialogResult closes the dialog, so the window stays open until every
                // check passes.
                if (Validate())
                    (window as Window).DialogResult = true;
                    
            }
            catch (Exception ex)
            {
                // An exception from validation or from closing is shown to the user and the dialog
                // stays open.
                CustomMessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Отображение пользователю сообщения об ошибке.
        /// </summary>
        /// <param name="message">Содержимое сообщения пользователю.</param>
        private bool ShowErrorMessageBox(string message)
        {
            var vm = new MessageBoxViewModel
            {
                Caption = DialogTitle,
                IsCancelButtonVisible = false,
                IsYesButtonVisible = true,
                IsNoButtonVisible = false,
                YesButtonText = Resources.Ok,
                Message = message
            };

            // The result is always false. Validation methods return it directly to report failure
            // after showing the message.
            CustomMessageBox.Show(vm, 400d);
            return false;
        }

        /// <summary>
        /// Проверка валидности введенных пользователем данных.
        /// </summary>
        private bool Validate()
        {
            var result = true;

            // If the context is not a TunnelIPRangeViewModel, no checks run and the result stays
            // true.
            TunnelIPRangeViewModel context = ContextView as TunnelIPRangeViewModel;

            //Правила верификации диапазона ip-адресов туннеля.
            if (context != null)
            {
                if (context.UseSingleIPAddress)
                {
                    result = ValidateRegex(context.SingleIP) &&
                        ValidateIntersectWithExistingTunnelIpRanges(context);
                }
                else
                {
                    // The && chain stops at the first failed check, so the user sees exactly one
                    // error message. The format checks come before the bound comparison, so IsLess
                    // only gets strings that are empty or well formed.
                    result = ValidateRegex(context.IPLeft) &&
                        ValidateRegex(context.IPRight) &&
                        ValidateUpDownBorderOfTunnelIpRange(context) &&
                        ValidateIntersectWithExistingTunnelIpRanges(context);
                }
            }

            return result;
        }

        /// <summary>
        /// Проверка валидности границ диапазона ip-адресов туннеля.
        /// Метод проверят верхнюю границу диапазона на то, чтобы она быта больше или равна нижней.
        /// </summary>
        /// <param name="currentRange">Проверяемый диапазон ip-адресов.</param>
        private bool ValidateUpDownBorderOfTunnelIpRange(TunnelIPRangeViewModel currentRange)
        {
            // Equal bounds are allowed, so a range may hold a single address.
            if (IPAddressHelper.IsLess(currentRange.IPRight, currentRange.IPLeft))
            {
                var vm = new MessageBoxViewModel()
                {
                    YesButtonText = Resources.Ok,
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = false,
                    IsYesButtonVisible = true,
                    Caption = Resources.IPAddressOrRange,
                    Message = LowBoundGreaterThanHighBound
                };
                CustomMessageBox.Show(vm, 400d);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Верификатор входящей строки, соответствует ли она формату ipv4
        /// </summary>
        /// <param name="ip"> строка для проверки </param>
        /// <returns>Возвращает булево- строка соответствует ли формату</returns>
        private bool ValidateRegex(string ip)
        {
            return string.IsNullOrEmpty(ip) ||
                Regex.IsMatch(ip, @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$") ||
                ShowErrorMessageBox(Resources.IPAddressIsIncorrect);
        }

        /// <summary>
        /// Проверка не пересекает ли введенный пользователем диапазон уже имеющиеся диапазоны.
        /// </summary>
        private bool ValidateIntersectWithExistingTunnelIpRanges(TunnelIPRangeViewModel currentRange)
        {
            if (currentRange.UseSingleIPAddress)
            {
                // A single address is passed with a null upper bound, so it is checked as a
                // one-address range.
                if (CheckHitToListOfTunnelIpRanges(currentRange.SingleIP, null))
                    return ShowErrorMessageBox(IntersectIpAddressMessage);
            }
            else
            {
                if (CheckHitToListOfTunnelIpRanges(currentRange.IPLeft, currentRange.IPRight))
                    return ShowErrorMessageBox(IntersectIpAddressesRangeMessage);
            }

            return true;
        }

        #endregion Методы

        #region Свойства

        /// <summary>
        /// Существующие диапазоны ip-адресов, с которыми необходимо проверить введенные пользователем.
        /// </summary>
        public TunnelIPRangeViewModel[] Ranges { private get; set; }
        #endregion
    }
}
