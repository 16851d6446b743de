/*
 * Playbook storage that also adds a commitment to a playbook and deletes one from it by commitment
 * id.
 */
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    public interface IPlaybookRepository : IRepository<Playbook>
    {
        void AddCommitment(Playbook playbook, Commitment commitment);

        void DeleteCommitment(Playbook playbook, int commitmentId);
    }
}
