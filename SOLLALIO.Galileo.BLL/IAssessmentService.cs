/*
 * Contract for the assessment business layer: existence and enabled checks, listing assessments,
 * and taking, reading, updating and sharing a team's assessment. Team assessments are addressed by
 * an assessment and team id pair or by their own id. Category results are computed from a
 * TeamAssessment entity, not a DTO.
 */
using System.Collections.Generic;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL
{
    public interface IAssessmentService
    {
        bool AssessmentExists(int id);
        bool AssessmentIsEnabled(int id);

        IEnumerable<AssessmentDTO> GetAll();

        List<CategoryResultsDTO> GetAssessmentCategoryResults(TeamAssessment teamAssessment);

        IEnumerable<AssessmentDTO> GetAssessmentsForTeam(int teamId);

        AssessmentDTO GetById(int id);

        /// <summary>
        /// Takes teamId first, unlike TakeTeamAssessment, ShareTeamAssessment and
        /// TeamAssessmentExists, which take assessmentId first; swapped ints still compile.
        /// </summary>
        TeamAssessmentDTO GetTeamAssessment(int teamId, int assessmentId);

        //  team assessments can also be retrieved for a specific id
        TeamAssessmentDTO GetTeamAssessment(int teamAssessmentId);

        IEnumerable<TeamAssessmentDTO> GetTeamAssessments(int assessmentId);

        void ShareTeamAssessment(int assessmentId, int teamId);

        TeamAssessmentDTO TakeTeamAssessment(int assessmentId, int teamId);

        bool TeamAssessmentExists(int assessmentId, int teamId);

        void UpdateTeamAssessment(TeamAssessmentDTO teamAssessment, bool submit = false);
    }
}
