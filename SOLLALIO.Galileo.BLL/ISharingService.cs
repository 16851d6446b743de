/*
 * Contract for sharing a playbook or a team's assessment by id.
 */
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL
{
    public interface ISharingService
    {
        void SharePlaybook(int playbookId);

        void ShareTeamAssessment(int assessmentId, int teamId);
    }
}
