using System.Collections.Generic;

namespace SOLLALIO.Galileo.Model
{
    /// <summary>
    /// An assessment as the API shows it, with the team assessments taken of it.
    /// </summary>
    public class AssessmentDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Instructions { get; set; }
        public string PlaybookInstructions { get; set; }
        public List<TeamAssessmentDTO> TeamAssessments { get; set; }
    }
}
