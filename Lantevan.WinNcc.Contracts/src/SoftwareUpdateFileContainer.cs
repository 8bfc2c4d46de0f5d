/*
 * Wraps an uploaded software update file as a WCF message whose metadata travels in message
 * headers: the update type, the version, a request id and the validation results. The full
 * constructor starts the possible type and the selected type from the same argument. The Set
 * methods only fill values that are still empty, so a value once set is never replaced through
 * them.
 */
using System;
using System.IO;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts
{
    [MessageContract]
    public class SoftwareUpdateFileContainer : FileContainer
    {
        public SoftwareUpdateFileContainer(
            string fileName, Stream content, SoftwareUpdateType softwareUpdateType, string version) :
                base(fileName, content)
        {
            Version = version;
            PossibleSoftwareUpdateType = softwareUpdateType;
            SelectedSoftwareUpdateType = softwareUpdateType;
            RequestId = Guid.NewGuid();
            Errors = new ValidationResults();
        }

        /// <summary>
        /// Leaves Errors and Version null and RequestId as Guid.Empty; only the full constructor
        /// creates them.
        /// </summary>
        public SoftwareUpdateFileContainer() : base(string.Empty, new MemoryStream())
        {

        }

        [MessageHeader]
        public ValidationResults Errors { get; set; }

        [MessageHeader]
        public Guid RequestId { get; set; }

        [MessageHeader]
        public SoftwareUpdateType SelectedSoftwareUpdateType { get; set; }

        [MessageHeader]
        public SoftwareUpdateType PossibleSoftwareUpdateType { get; set; }

        [MessageHeader]
        public string Version { get; set; }

        public bool IsSetUpateInfo()
        {
            return !IsSoftwareUpdateTypeEmpty() && !IsVersionEmpty();
        }

        public void SetSoftwareUpdateType(SoftwareUpdateType type)
        {
            // Only PossibleSoftwareUpdateType is filled, and only while it is None;
            // SelectedSoftwareUpdateType keeps its value.
            if (IsSoftwareUpdateTypeEmpty())
            {
                PossibleSoftwareUpdateType = type;
            }
        }

        public void SetVersion(string version)
        {
            if (IsVersionEmpty())
            {
                Version = version;
            }
        }

        private bool IsSoftwareUpdateTypeEmpty()
        {
            return PossibleSoftwareUpdateType == SoftwareUpdateType.None;
        }

        private bool IsVersionEmpty()
        {
            return string.IsNullOrWhiteSpace(Version);
        }
    }
}
