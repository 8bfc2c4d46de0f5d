namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Запрос на основе эо.
    /// </summary>
    public class RplRequestNetworkObject : EntityKeyObject
    {
        /// <summary>
        /// Сетевой объект.
        /// </summary>
        private readonly NetworkObject networkObject;

        /// <summary>
        /// RPL запрос к КСЗ.
        /// </summary>
        private readonly RplRequest rplRequest;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RplRequestNetworkObject" />.
        /// </summary>
        public RplRequestNetworkObject(NetworkObject networkObject, RplRequest rplRequest)
        {
            // The link's key copies the network object's Id, so two links to one object within the
            // same request share a key.
            this.Id = networkObject.Id;
            this.networkObject = networkObject;
            this.rplRequest = rplRequest;
        }
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RplRequestNetworkObject" />.
        /// </summary>
        protected internal RplRequestNetworkObject() { }

        /// <summary>
        ///   Gets the network object.
        /// </summary>
        /// <value>The network object.</value>
        public virtual NetworkObject NetworkObject => this.networkObject;

        /// <summary>
        ///   Gets the rpl request.
        /// </summary>
        /// <value>The rpl request.</value>
        public virtual RplRequest RplRequest => this.rplRequest;
    }
}
