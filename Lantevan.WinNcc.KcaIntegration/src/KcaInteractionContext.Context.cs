/*
 * Entity Framework object context for the KcaInteractionContext container, through which
 * OutcomingMessage entities are queried and queued for insert. The entity set is created on first
 * access and then reused, and objects that are added are written only when the context saves
 * changes.
 */
namespace Lantevan.WinNcc.KcaIntegration
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public class KcaInteractionContext : ObjectContext
    {
        private ObjectSet<OutcomingMessage> _OutcomingMessage;
    
        /// <summary>
        /// Looks up the connection string named KcaInteractionContext in the application
        /// configuration.
        /// </summary>
        public KcaInteractionContext()
            : base("name=KcaInteractionContext", "KcaInteractionContext")
        {
        }
    
        public KcaInteractionContext(string connectionString)
            : base(connectionString, "KcaInteractionContext")
        {
        }
    
        public KcaInteractionContext(System.Data.Entity.Core.EntityClient.EntityConnection connection)
            : base(connection, "KcaInteractionContext")
        {
        }
    
        public ObjectSet<OutcomingMessage> OutcomingMessage
        {
            get
            {
                if ((_OutcomingMessage == null))
                {
                    // The set is created once per context instance and cached, so repeated reads
                    // return the same set.
                    _OutcomingMessage = base.CreateObjectSet<OutcomingMessage>("OutcomingMessage");
                }
                return _OutcomingMessage;
            }
        }

        public void AddToOutcomingMessage(OutcomingMessage outcomingMessage)
        {
            base.AddObject("OutcomingMessage", outcomingMessage);
        }
    }
}
