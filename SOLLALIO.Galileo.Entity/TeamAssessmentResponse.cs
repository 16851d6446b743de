/*
 * Stores one team's response to one Question within a TeamAssessment: the chosen Answer, when it
 * was answered, and an optional comment.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity
{
    public class TeamAssessmentResponse : IEntity
    {
        public virtual Answer Answer { get; set; }

        public DateTime? Answered { get; set; }

        /// <summary>
        /// AnswerId is nullable, so a response can exist with no answer chosen.
        /// </summary>
        [ForeignKey("Answer")]
        public int? AnswerId { get; set; }

        public string Comment { get; set; }

        [Key]
        public int Id { get; set; }

        public virtual Question Question { get; set; }

        /// <summary>
        /// TeamAssessmentId (order 0) and QuestionId (order 1) form the clustered unique
        /// IX_TeamAssessId_QuestionId index, so each run holds at most one response per question,
        /// and saving a second one fails.
        /// </summary>
        [Required]
        [ForeignKey("Question")]
        [Index("IX_QuestionId", IsClustered = false, IsUnique = false)]
        [Index("IX_TeamAssessId_QuestionId", IsClustered = true, IsUnique = true, Order = 1)]
        public int QuestionId { get; set; }

        public virtual TeamAssessment TeamAssessment { get; set; }

        [Required]
        [ForeignKey("TeamAssessment")]
        [Index("IX_TeamAssessmentId", IsClustered = false, IsUnique = false)]
        [Index("IX_TeamAssessId_QuestionId", IsClustered = true, IsUnique = true, Order = 0)]
        public int TeamAssessmentId { get; set; }
    }
}
