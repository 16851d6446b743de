using System;
using System.Collections.Generic;

namespace SOLLALIO.Galileo.Model
{
    /// <summary>
    /// A playbook built from a team assessment, with its commitments and how the caller stands to
    /// it.
    /// </summary>
    public class PlaybookDTO
    {
        public int Id { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
        public string OwnerName { get; set; }
        public int OwnerId { get; set; }
        public TeamAssessmentDTO TeamAssessment { get; set; }
        public string TeamName { get; set; }
        public IEnumerable<CommitmentDTO> Commitments { get; set; }
        public bool IsArchived { get; set; }
        public bool IsOwnedByMe { get; set; }
        public bool WasCreatedByMe { get; set; }
    }
}
