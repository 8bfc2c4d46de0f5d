/*
 * Gives a typed view of a generic TemplateElement that stores a tunnel range under the keys LeftIp
 * and RightIp. The wrapper holds no data of its own, so reads and writes go straight to the
 * wrapped element's properties.
 */
namespace Lantevan.WinNcc.Contracts.Templates
{
    public class TunnelIpRangeElement
    {
        private const string LeftIpPropertyName = "LeftIp";
        private const string RightIpPropertyName = "RightIp";

        private readonly TemplateElement templateTemplateElement;

        public TunnelIpRangeElement(TemplateElement templateTemplateElement)
        {
            this.templateTemplateElement = templateTemplateElement;
        }

        public string LeftIp
        {
            // Reads back an empty string when the key was never set, because
            // TemplateElement.GetProperty returns empty for missing names.
            get
            {
                return templateTemplateElement.GetProperty(LeftIpPropertyName);
            }
            private set
            {
                templateTemplateElement.SetProperty(LeftIpPropertyName, value);
            }
        }

        public string RightIp
        {
            get
            {
                return templateTemplateElement.GetProperty(RightIpPropertyName);
            }
            private set
            {
                templateTemplateElement.SetProperty(RightIpPropertyName, value);
            }
        }

        public TemplateElement TemplateElement
        {
            get
            {
                return templateTemplateElement;
            }
        }

        public void SetTunnel(string startIp, string endIp)
        {
            // Null becomes an empty string, so stored values and FindIpRange comparisons never see
            // null.
            LeftIp = startIp ?? string.Empty;
            RightIp = endIp ?? string.Empty;
        }

        public void SetTunnel(string ipAddress)
        {
            SetTunnel(ipAddress, string.Empty);
        }
    }
}
