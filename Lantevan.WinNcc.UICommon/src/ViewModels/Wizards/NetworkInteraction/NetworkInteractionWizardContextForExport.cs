/*
 * Holds the export wizard's shared state: a comment and target file path, node and user lists, a
 * list of networks, and flags recording whether nodes or users were updated. Comment,
 * ExportFilePath and IsEmptyList raise change notifications so bound views update; the other
 * properties do not. The constructor creates all four lists empty, so pages can add to them
 * without null checks. It also fixes the NCC id and the own network number for the context's
 * lifetime.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    using System.Collections.Generic;
    using Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;

    public class NetworkInteractionWizardContextForExport : NetworkInteractionWizardContextBase
    {
       
        #region Fields
        private string comment;
        private string exportFilePath;
        #endregion
         
        #region Constructors
         
        public NetworkInteractionWizardContextForExport(int nccId, int ownNetworkNumber)
        {
            this.CurrentNetworkNodesCollection = new List<NetworkNodeDto>();
            this.CurrentUsersCollection = new List<UserDto>();
            this.PreviousNetworkNodesCollection = new List<NetworkNodeDto>();
            this.ListOfNetworks = new List<NetworkDto>();
            this.NccId = nccId;
            this.OwnNetworkNumber = ownNetworkNumber;
        }
         
        #endregion
        #region Properties
         
        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
                Notify("Comment");
            }
        }

        /// <summary>
        /// The private setter means pages change the list's contents, not the list instance.
        /// </summary>
        public IList<NetworkNodeDto> CurrentNetworkNodesCollection { get; private set; }
         
        public IList<UserDto> CurrentUsersCollection { get; private set; }
         
        public string ExportFilePath
        {
            get
            {
                return exportFilePath;
            }
            set
            {
                this.exportFilePath = value;
                Notify("ExportFilePath");
            }
        }

        private bool isEmptyList;
        public bool IsEmptyList
        {
            get
            {
                return isEmptyList;
            }
            set
            {
                isEmptyList = value;
                Notify("IsEmptyList");
            }
        }
        /// <summary>
        /// Unlike the other lists, this one has a public setter, so a page may replace it entirely.
        /// </summary>
        public IList<NetworkDto> ListOfNetworks { get; set; }
        
        public int NccId { get; private set; }
        
        public bool NetworkNodesHaveBeenUpdated { get; set; }
        
        public int OwnNetworkNumber { get; private set; }
        
        public IList<NetworkNodeDto> PreviousNetworkNodesCollection { get; private set; }

        /// <summary>
        /// Nullable; it stays null until a value is assigned.
        /// </summary>
        public int? PreviousOwnGateCoordinatorId { get; set; }
        
        public bool UsersHaveBeenUpdated { get; set; }
        
        #endregion

    }
}
