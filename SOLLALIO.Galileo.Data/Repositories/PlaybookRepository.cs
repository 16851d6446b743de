/*
 * Persists Playbook entities through the generic repository, stamping UTC times on create and
 * update and managing each playbook's Commitments collection. Create sets both Created and
 * LastUpdated before delegating to the base, while Update refreshes only LastUpdated. Commitments
 * are added through the navigation collection and deleted through the context's Commitment set.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using NLog;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    public class PlaybookRepository : GenericRepository<ApplicationDataContext, Playbook>, IPlaybookRepository
    {
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        public PlaybookRepository(ApplicationDataContext context)
            : base(context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }

        #region Methods
        public void AddCommitment(Playbook playbook, Commitment commitment)
        {
            commitment.Created = DateTime.UtcNow;
            playbook.Commitments.Add(commitment);
        }

        public override void Create(Playbook entity, string createdBy = null)
        {
            entity.Created = DateTime.UtcNow;
            entity.LastUpdated = DateTime.UtcNow;
            base.Create(entity, createdBy);

        }

        /// <summary>
        /// may throw an exception: System.InvalidOperationException: The object cannot be deleted because it was not found in the ObjectStateManager.
        /// </summary>
        /// <param name="playbook"></param>
        /// <param name="commitmentId"></param>
        public void DeleteCommitment(Playbook playbook, int commitmentId)
        {
            // Matching on both Id and PlaybookId ignores an id that belongs to another playbook.
            // When nothing matches, the method does nothing.
            Commitment item = playbook.Commitments.FirstOrDefault(x => x.Id == commitmentId && x.PlaybookId == playbook.Id);
            if (item != null)
            {
                // Attach makes the context track the item so that Remove can mark it deleted. No
                // row is deleted until the context saves.
                this.context.Set<Commitment>().Attach(item);
                this.context.Set<Commitment>().Remove(item);
                PlaybookRepository.logger.Trace("context set: SOLLALIO.Galileo.Entitty.Playbook, playbookId = {0}, commitment Id = {1}", playbook.Id, commitmentId);
            }
        }

        public override void Update(Playbook entity, string modifiedBy = null)
        {
            entity.LastUpdated = DateTime.UtcNow;
            base.Update(entity, modifiedBy);
        }
        #endregion Methods
    }
}
