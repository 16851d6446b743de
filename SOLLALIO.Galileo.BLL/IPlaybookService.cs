/*
 * Contract for playbook operations: creating a playbook from a team assessment, reading, updating
 * and sharing playbooks, and managing the commitments inside one by playbook id. Whether a team
 * assessment already has a playbook can be checked by id or by DTO.
 */
using System.Collections.Generic;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL
{
    public interface IPlaybookService
    {
        void AddCommitment(int playbookId, CommitmentDTO dto);

        PlaybookDTO CreatePlaybookForTeamAssessment(TeamAssessmentDTO dto);

        void DeleteCommitment(int playbookId, int commitmentId);

        IEnumerable<PlaybookDTO> GetAll();

        IEnumerable<PlaybookDTO> GetAllForAssessment(int assessmentId);

        PlaybookDTO GetById(int id);

        bool PlaybookExists(int id);

        bool PlaybookExistsForTeamAssessment(int teamAssessmentId);

        bool PlaybookExistsForTeamAssessment(TeamAssessmentDTO teamAssessment);

        void SharePlaybook(int playbookId);

        void UpdateCommitment(int playbookId, CommitmentDTO dto);

        void UpdatePlaybook(PlaybookDTO dto);
    }
}
