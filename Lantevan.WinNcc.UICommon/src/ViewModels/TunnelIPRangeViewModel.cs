/*
 * Edits one tunnel IP range as text, either as a pair of bounds, IPLeft and IPRight, or as a
 * single address. Reset copies the TunnelIPRangeDto from Context.Value into the private string
 * fields and picks the mode. The indexer validates whichever fields the current mode uses, and
 * UpdateModel parses the strings back into IPAddress values on the DTO. A single address is kept
 * in the DTO as IPLeft with IPRight null, and Reset treats a blank right bound as single mode, so
 * the two methods round-trip.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Net;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Определяет поведение модели представления для отображения информации об одном диапазоне ip адресов.
    /// </summary>
    public class TunnelIPRangeViewModel : DtoObjectViewModel
    {
        private string ipLeft;

        private string ipRight;

        private string singleIp;

        private bool useSingleIp;

        public TunnelIPRangeViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // Reset runs first so the text fields and the mode reflect the DTO the view model was
            // built from.
            this.Reset();

            this.ViewModelTemplate = "IPRangeTemplate";
        }

        public string DisplayValue
        {
            get
            {
                var result = string.Empty;
                if (this.UseSingleIPAddress)
                {
                    return this.SingleIP;
                }

                if (!string.IsNullOrEmpty(this.IPLeft))
                {
                    result += this.IPLeft;
                }

                if (!string.IsNullOrEmpty(this.IPRight))
                {
                    result = result + " - " + this.IPRight;
                }

                return result;
            }
        }

        public string IPLeft
        {
            get
            {
                return this.ipLeft;
            }

            set
            {
                this.ipLeft = value;
                this.Notify("IPLeft");
                this.Notify(() => this.DisplayValue);
            }
        }

        public string IPRight
        {
            get
            {
                return this.ipRight;
            }

            set
            {
                this.ipRight = value;
                this.Notify("IPRight");
                this.Notify(() => this.DisplayValue);
            }
        }

        public string SingleIP
        {
            get
            {
                return this.singleIp;
            }

            set
            {
                // Writes are ignored unless single mode is on, which is why Reset fills the
                // singleIp field directly before switching the mode.
                if (this.UseSingleIPAddress)
                {
                    this.singleIp = value;
                    this.Notify("SingleIP");
                }
            }
        }

        public bool UseSingleIPAddress
        {
            get
            {
                return this.useSingleIp;
            }

            set
            {
                this.useSingleIp = value;
                this.Notify("UseSingleIPAddress");
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Each bound is checked only in range mode and SingleIP only in single mode, so
                // fields hidden by the current mode never report an error.
                if (columnName == "IPRight" && !this.UseSingleIPAddress)
                {
                    if (string.IsNullOrEmpty(this.IPRight))
                    {
                        return Resources.LowerBoundOfIpAddressRangeIsNotDefined;
                    }

                    // Requiring four dot-separated parts rejects short forms such as "10.1" that
                    // IPAddress.TryParse would accept, and any address without dots.
                    if (this.IPRight.Split('.').Length != 4)
                    {
                        return Resources.ValueOfUpperBoundOfIpAddressRangeIsNotIpAddress;
                    }

                    IPAddress ipRightValue;
                    if (!IPAddress.TryParse(this.IPRight, out ipRightValue))
                    {
                        return Resources.ValueOfUpperBoundOfIpAddressRangeIsNotIpAddress;
                    }
                }

                if (columnName == "IPLeft" && !this.UseSingleIPAddress)
                {
                    if (string.IsNullOrEmpty(this.IPLeft))
                    {
                        return Resources.LowerBoundOfRangeCantBeEmpty;
                    }

                    if (this.IPLeft.Split('.').Length != 4)
                    {
                        return Resources.ValueOfLowerBoundOfRangeIsNotIpAddress;
                    }

                    IPAddress ipLeftValue;
                    if (!IPAddress.TryParse(this.IPLeft, out ipLeftValue))
                    {
                        return Resources.ValueOfLowerBoundOfRangeIsNotIpAddress;
                    }
                }

                if (columnName == "SingleIP" && this.UseSingleIPAddress)
                {
                    if (string.IsNullOrEmpty(this.SingleIP))
                    {
                        return Resources.LowerBoundOfRangeCantBeEmpty;
                    }

                    if (this.SingleIP.Split('.').Length != 4)
                    {
                        return Resources.ValueOfLowerBoundOfRangeIsNotIpAddress;
                    }

                    IPAddress singleIpValue;
                    if (!IPAddress.TryParse(this.SingleIP, out singleIpValue))
                    {
                        return Resources.ValueOfLowerBoundOfRangeIsNotIpAddress;
                    }
                }

                return null;
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            this.Notify(propertyName);
        }

        public void Reset()
        {
            var d = (TunnelIPRangeDto)Context.Value;
            var ipLeftValue = d.IPLeft == null ? null : d.IPLeft.ToString();
            var ipRightValue = d.IPRight == null ? null : d.IPRight.ToString();
            this.ipRight = ipRightValue;
            // A blank right bound means the DTO holds a single address in IPLeft, so it goes to
            // singleIp; otherwise both bounds are kept as a range.
            if (string.IsNullOrWhiteSpace(this.ipRight))
            {
                this.singleIp = ipLeftValue;
                this.UseSingleIPAddress = true;
            }
            else
            {
                this.ipLeft = ipLeftValue;
                this.UseSingleIPAddress = false;
            }

            // The fields were set directly, bypassing the setters, so change notifications for the
            // text properties and DisplayValue are raised here.
            this.Notify(() => this.IPLeft);
            this.Notify(() => this.IPRight);
            this.Notify(() => this.SingleIP);
            this.Notify(() => this.DisplayValue);
        }

        public override string ToString()
        {
            return this.GetType().Name + "  " + this.DisplayValue;
        }

        public void UpdateModel()
        {
            // Both bounds are cleared first so a value from the other mode, or from an earlier
            // call, does not remain on the DTO.
            this.DtoProxy.IPRight = null;
            this.DtoProxy.IPLeft = null;

            // If single mode is on but singleIp is blank, the else branch still writes ipLeft when
            // it is set.
            if (this.UseSingleIPAddress && !string.IsNullOrWhiteSpace(this.singleIp))
            {
                // IPAddress.Parse throws FormatException on unparsable text, so the strings must
                // pass the indexer checks before this method is called.
                this.DtoProxy.IPLeft = IPAddress.Parse(this.singleIp);
            }
            else if (!string.IsNullOrEmpty(this.ipLeft))
            {
                this.DtoProxy.IPLeft = IPAddress.Parse(this.ipLeft);
            }

            if (!string.IsNullOrEmpty(this.ipRight) && !this.UseSingleIPAddress)
            {
                this.DtoProxy.IPRight = IPAddress.Parse(this.ipRight);
            }
        }
    }
}
