using System;
using System.Collections.Generic;

namespace SOLLALIO.Galileo.Model
{
    /// <summary>
    /// One team's attempt at an assessment: its responses as questions, its score and, once
    /// completed, the results per category.
    /// </summary>
    public class TeamAssessmentDTO
    {
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string TeamInfo { get; set; }
        public int TeamAssessmentId { get; set; }
        public string AssessmentName { get; set; }
        public int AssessmentId { get; set; }
        public string Owner { get; set; }
        public DateTime Started { get; set; }
        public DateTime LastUpdated { get; set; }
        public DateTime? Completed { get; set; }
        public double? Score { get; set; }
        public IEnumerable<QuestionDTO> Questions { get; set; }
        public int PlaybookId { get; set; }
        public bool IsCompletedByMe { get; set; }
        public List<CategoryResultsDTO> CategoryResults { get; set; }
    }
}
