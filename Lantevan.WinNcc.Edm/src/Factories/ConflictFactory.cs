/*
 * Builds Conflict entries of a type looked up by its number, adds the given network objects as
 * participants and saves the result through the repository. The single-participant overload wraps
 * its argument in an array and delegates to the general overload. A conflict without participants
 * is allowed only for conflict types marked IsForAllNetwork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Exceptions;
using Unity;

namespace Lantevan.WinNcc.Edm.Factories
{
    public class ConflictFactory : BaseFactory
    {
        [InjectionConstructor]
        public ConflictFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }
        
        public Conflict Create(ConflictTypeNumber conflictTypeNumber, NetworkObject participant, string properties = null)
        {
            if (participant == null)
            {
                // A null participant is rejected here. The general overload treats a null
                // collection as having no participants.
                throw new ArgumentNullException("participant");
            }
            return Create(conflictTypeNumber, new NetworkObject[] { participant }, properties);
        }

        public Conflict Create(ConflictTypeNumber conflictTypeNumber,
            IEnumerable<NetworkObject> participants = null, string properties = null)
        {
            // The enum value, cast to int, is used directly as the ConflictType id.
            ConflictType conflictType = Repository.GetById<ConflictType>((int)conflictTypeNumber);

            if (conflictType == null)
            {
                throw new ArgumentException(Properties.Resources.ConflictTypeShouldBeSet);
            }
            // Null and empty collections are treated alike.
            if (participants == null || !participants.Any())
            {
                if (!conflictType.IsForAllNetwork)
                {
                    throw new BusinessRuleException(
                        string.Format(Properties.Resources.ForConflictAtLeastOneParticipantShouldBeSet,
                                      conflictType.Name));
                }
            }

            var conflict = new Conflict(conflictType, properties);
            if (participants != null)
            {
                // Participants are added in enumeration order. The sequence is read again here
                // after Any.
                foreach (var participant in participants)
                {
                    conflict.AddParticipant(participant);
                }
            }
            // The conflict is saved before it is returned.
            Repository.Save(conflict);
            return conflict;
        }
    }
}
