/*
 * Records one run of an Assessment by a Team, with an optional owner, a linked Playbook, a score,
 * responses, and start, update and completion times.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Entity
{
    public class TeamAssessment : IEntity
    {
        public virtual Assessment Assessment { get; set; }

        /// <summary>
        /// TeamId (order 0) and AssessmentId (order 1) form the clustered, non-unique
        /// IX_TeamId_AssessmentId index, so one team may hold several runs of the same assessment.
        /// </summary>
        [Required]
        [ForeignKey("Assessment")]
        [Index]
        [Index("IX_AssessmentId", IsClustered = false, IsUnique = false)]
        [Index("IX_TeamId_AssessmentId", IsClustered = true, IsUnique = false, Order = 1)]
        public int AssessmentId { get; set; }

        public DateTime? Completed { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public User Owner { get; set; }

        [ForeignKey("Owner")]
        public int? OwnerId { get; set; }

        public virtual Playbook Playbook { get; set; }

        [ForeignKey("Playbook")]
        public int? PlaybookId { get; set; }

        public virtual ICollection<TeamAssessmentResponse> Responses { get; set; }

        public double? Score { get; set; }

        public virtual Team Team { get; set; }

        [Required]
        [ForeignKey("Team")]
        [Index("IX_TeamId", IsClustered = false, IsUnique = false)]
        [Index("IX_TeamId_AssessmentId", IsClustered = true, IsUnique = false, Order = 0)]
        public int TeamId { get; set; }

        /// <summary>
        /// Both defaults come from DateTime.UtcNow when the object is constructed, including when
        /// Entity Framework materializes a row, before the stored values overwrite them.
        /// </summary>
        public DateTime LastUpdated { get; set; } = DateTime.UtcNow;

        public DateTime Started { get; set; } = DateTime.UtcNow;
    }
}
